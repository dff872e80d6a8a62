Shader "Custom/TimelineMarker" { }
