/*
 * Native stand-in for the Windows host and the graphics device: one shared library that the build
 * copies next to each program under the names of the Windows DLLs the code imports (gdi32, user32,
 * setupapi, advapi32, powrprof, kernel32, shell32, Oleaut32) and of the device libraries it loads
 * (ControlLib, the sysman loader, vulkan). It simulates one machine.
 */
