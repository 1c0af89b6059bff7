/* Stand-in for the Win32 console calls of NativeMethods (kernel32 GetConsoleWindow, AllocConsole;
   user32 ShowWindow). Mono maps kernel32.dll and user32.dll here through the program's App.config on
   non-Windows systems. A terminal has no console window to show or hide, so there is never one to
   find, a new one counts as made, and showing or hiding changes nothing. */
#include <stddef.h>

void *GetConsoleWindow(void) { return NULL; }

int AllocConsole(void) { return 1; }

int ShowWindow(void *hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 0; }
