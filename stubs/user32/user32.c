/* Stand-in for Windows' user32.dll: FindWindow, ShowWindow and GetActiveWindow answer with fake handles and print each call. */
#include <stdio.h>

void *FindWindow(const char *className, const char *windowName)
{
    void *handle = windowName ? (void *)2 : NULL;
    printf("user32: FindWindow(%s, %s) = %p\n", className ? className : "null", windowName ? windowName : "null", handle);
    fflush(stdout);
    return handle;
}

int ShowWindow(void *hWnd, int nCmdShow)
{
    printf("user32: ShowWindow(%p, %d)\n", hWnd, nCmdShow);
    fflush(stdout);
    return 1;
}

void *GetActiveWindow(void)
{
    printf("user32: GetActiveWindow() = %p\n", (void *)1);
    fflush(stdout);
    return (void *)1;
}
