/* Stand-in for the phone's OS library coredll.dll: the functions CalraRel and DalnoVel call through
 * DllImport, for Mono on Linux (mapped in with <dllmap> in DalnoVel.dll.config and the program's
 * App.config). Built with gcc as part of the build: libcoredll.so.
 * Mono's Marshal.GetLastWin32Error reads errno after a SetLastError call, so errno is the last error. */
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <string.h>
#include <sys/file.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183

/* A named event is a lock file in /tmp held while its handle is open: the first live process that
 * asks for a name gets it with last error 0, any other gets ERROR_ALREADY_EXISTS. */
long CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    char path[512];
    int fd, i;
    snprintf(path, sizeof path, "/tmp/coredll-event-%s", name ? name : "");
    for (i = (int)strlen("/tmp/coredll-event-"); path[i]; i++)
        if (path[i] == '/')
            path[i] = '_';
    fd = open(path, O_RDWR | O_CREAT, 0666);
    if (fd < 0)
        return 0;
    errno = flock(fd, LOCK_EX | LOCK_NB) == 0 ? 0 : ERROR_ALREADY_EXISTS;
    return fd + 1;
}

long CloseHandle(long handle)
{
    int ok = handle > 0 && close((int)handle - 1) == 0;
    errno = 0;
    return ok;
}

/* The phone's process launcher: there is no phone, so the request is written as one line. */
int CreateProcess(const char *image, const char *commandLine, void *processAttributes, void *threadAttributes,
                  int inheritHandles, int creationFlags, void *environment, void *currentDir, void *startupInfo,
                  void *processInfo)
{
    fprintf(stderr, "CreateProcess %s %s\n", image ? image : "", commandLine ? commandLine : "");
    fflush(stderr);
    errno = 0;
    return 1;
}

int ShowWindow(void *window, int command)
{
    return 1;
}
