@lessc "%~1" "%~1.css"
