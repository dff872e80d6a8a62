/*
 * Tracks the editor's current selection as a list of selectable objects plus a cached array of the
 * ones that are SceneObjectMono. OnSelect and OnDeselect notify items one by one and catch each
 * item's exceptions, so one failure does not stop the rest; OnSelect also rebuilds the cached
 * array. The SelectionChangedEvent built in the constructor is wired to selectionChanged. That
 * handler points the properties drawer at the single selected provider, falls back to the current
 * editor, or clears it when nothing is selected.
 */
using UnityGUIFramework.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel.Properties.Core;
using static PeldaRelEditor;
using CalraRio.Unity;
namespace PeldaRel
{
    public partial class Selection
    {
        public SelectionChangedEvent onSelectionChanged;
		ITimeLineSystem undoSystem;
		private SceneObjectMono[] selectedGameObjects;
		/// <summary>
		/// Returns the cached array itself, not a copy; it stays null until OnSelect first runs.
		/// </summary>
		public SceneObjectMono[] activeGameObjects
		{
			get
			{
				return selectedGameObjects;
			}
		}
		public SceneObjectMono activeGameObject
		{
			get
			{
				if (HasSelect3DGameObjects)
				{
					return selectedGameObjects[0];
				}
				return null;
			}
		}
		public ISelectableObject[] activeObjects
		{
			get
			{
				// Returns a new array on each call, and an empty one when nothing is selected.
				if (objects == null || objects.Count == 0)
				{
					return new ISelectableObject[0];
				}
				return objects.ToArray();
			}
		}
		public ISelectableObject activeObject
		{
			get
			{
				if (objects == null || objects.Count == 0)
				{
					return null;
				}
                return objects[0];
			}
		}
		public bool HasSelect3DGameObjects => selectedGameObjects != null && selectedGameObjects.Length != 0;
		public bool isMultipleSelect
		{
			get
			{
				return objects.Count > 1;
			}
		}
		

        List<ISelectableObject> objects = new List<ISelectableObject>();


        public Selection(ITimeLineSystem undoSys)
        {
			undoSystem = undoSys;
			onSelectionChanged = new SelectionChangedEvent(selectionChanged);
        }

        public void Select(params ISelectableObject[] objs)
		{
			Select(SelectionMode.Replace, objs);
		}
		public void Select(ISelectableObject obj , SelectionMode mode = SelectionMode.Replace) 
		{
			// A null object is forwarded as an empty array in the given mode.
			if (obj == null)
			{
				Select(mode , new ISelectableObject[0]);
				return;
			}
			Select(mode , new ISelectableObject[1] { obj });
		}

		void OnDeselect(List<ISelectableObject> lst)
		{
			if (lst != null)
			{
				foreach (ISelectableObject item in lst)
				{
					try
					{
						if (item != null)
						{
							item.OnDeselected();
						}
					}
					catch (Exception e)
					{
						Program.HandleException(e);
					}
				}
			}
		}

		void OnSelect(List<ISelectableObject> lst)
		{
			List<SceneObjectMono> gameObjects = new List<SceneObjectMono>();
			foreach (ISelectableObject item in lst)
			{
				try
				{
					if (item != null)
					{
						item.OnSelected();
					}
					// Added after OnSelected, so an item whose OnSelected throws is left out of
					// selectedGameObjects; null items fail the type test and are skipped.
					if (item is SceneObjectMono)
					{
						gameObjects.Add(item as SceneObjectMono);
					}
				}
				catch (Exception e)
				{
					Program.HandleException(e);
				}
			}
			// Replaced on each call rather than merged with the previous array.
			selectedGameObjects = gameObjects.ToArray();
		}

        void selectionChanged(List<ISelectableObject> objects)
        {
            // Failures while updating the panel are logged and handled here, so they do not
            // propagate out of the selection event.
            try
            {

                UpdateSelectedPropertiesPanel(objects);
            }
            catch (Exception e)
            {
                EvravelDebug.LogError("显示属性面板失败");
                Program.HandleException(e);
            }
        }

        private void UpdateSelectedPropertiesPanel(List<ISelectableObject> objects)
        {
            // An empty selection clears the provider, and a single IPropertiesProvider is shown
            // directly; a single non-provider, or several objects such as three, fall back to
            // Editor.CurrentEditor.
            if (objects == null || objects.Count == 0)
            {
				EvravelDebug.Tips("Select Nothing , show editor properties.");
                Editor.PropertiesDrawer.Provider = null;
            }
            else
            {
                EvravelDebug.Tips($"Selection Changed : {objects.Count}");
                if (objects.Count == 1)
                {
					
                    IPropertiesProvider provider = objects[0] as IPropertiesProvider;
                    if (provider != null)
                    {
                        Editor.PropertiesDrawer.Provider = provider;
                    }
                    else
                    {
                        EvravelDebug.LogWarning("选中了对象, 但是无法显示属性面板, 因为该对象不是属性面板的提供者");
                        Editor.PropertiesDrawer.Provider = Editor.CurrentEditor;
                    }
                }
                else
                {
                    EvravelDebug.LogWarning("选中多个对象 , 暂时不支持显示属性面板");
                    Editor.PropertiesDrawer.Provider = Editor.CurrentEditor;
                }
            }
        }

        bool ContainsObject(ISelectableObject o)
        {
            return objects.Contains(o);
        }
    }
}
