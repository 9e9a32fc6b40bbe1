/* Stand-in for aygshell.dll, the Windows Mobile shell library: the shell's idle timer and full-screen
 * calls, answered as a phone that accepted them. */
#include <stdint.h>

void SHIdleTimerReset(void)
{
}

int32_t SHFullScreen(void *hwnd, uint32_t state)
{
    return 1;
}
