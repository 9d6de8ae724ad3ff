/* Stand-in for user32 (Windows): the two calls the game makes; on Linux there is no window to find or retitle. */
void *GetActiveWindow(void) { return 0; }
int SetWindowText(void *hwnd, const char *text) { return 0; }
