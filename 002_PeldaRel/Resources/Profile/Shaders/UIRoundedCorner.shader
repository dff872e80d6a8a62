// the rounded-corner UI shader (nothing is drawn here)
