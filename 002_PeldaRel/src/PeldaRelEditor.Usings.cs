// The editor's instance is reached as a bare Editor (and isEditorReady, ...) everywhere.
global using static PeldaRelEditor;
