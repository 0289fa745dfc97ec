/* Stand-in for winmm.dll, the Windows multimedia library, for a sound device this machine lacks:
   built into libwinmm.so beside the exe, it prints each MCI command it gets and returns 0. */
#include <stdio.h>

int mciSendStringA(const char *command, char *returnString, int returnLength, int callback)
{
    printf("mci: %s\n", command);
    fflush(stdout);
    return 0;
}
