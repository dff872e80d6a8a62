Shader "Custom/TimelineMarker" {}
