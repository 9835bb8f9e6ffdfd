/*
 * Native stand-in for the Windows host and the graphics device: one shared library that the build
 * copies next to each program under the names of the Windows DLLs the code imports (gdi32, user32,
 * setupapi, advapi32, powrprof, kernel32, shell32, Oleaut32, wtsapi32) and of the device libraries
 * it loads (ControlLib, the sysman loader ze_loader.dll, vulkan-1-64.dll). It simulates one machine
 * (machine.c): one graphics adapter with one LUID, driving one panel with an EDID and a few modes.
 * What changes is kept in a registry file (registry.c) in the folder named by WINHOST_DIR (default
 * ~/.local/share/winhost), so every process sees the same machine. One file per DLL: gdi32.c with
 * escape.c (and the escape files it hands on to), user32.c, setupapi.c, registry.c (advapi32),
 * powrprof.c, kernel32.c, oleaut32.c, controllib.c, sysman.c, vulkan.c, wtsapi32.c.
 */
