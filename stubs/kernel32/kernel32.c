/*
 * Stand-in for the named-mutex calls of Windows' Kernel32.dll (OpenMutex, CreateMutex), which do not exist on
 * Linux. A Mono <dllmap> in prinoDor.exe.config sends them here. A mutex name is a lock (flock) on the file
 * /tmp/<name>.mutex: CreateMutex takes the lock and keeps it for the life of the process; OpenMutex finds the
 * mutex while another open handle (of any process) holds the lock. Handles are file descriptors plus one.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/file.h>
#include <unistd.h>

static int open_lock_file(const char *name)
{
    char path[512];
    size_t n;
    snprintf(path, sizeof path, "/tmp/%s.mutex", name ? name : "");
    for (n = 5; path[n]; n++)
        if (path[n] == '/' || path[n] == '\\')
            path[n] = '_';
    return open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
}

/* Returns a handle when the named mutex exists (its lock is held), else 0 (NULL). */
intptr_t OpenMutex(uint32_t desired_access, int inherit_handle, const char *name)
{
    int fd = open_lock_file(name);
    if (fd < 0)
        return 0;
    if (flock(fd, LOCK_EX | LOCK_NB) == 0) {
        flock(fd, LOCK_UN);
        close(fd);
        return 0;
    }
    return (intptr_t)fd + 1;
}

/* Creates the named mutex: takes its lock (kept until the process ends) and returns a handle, 0 on failure. */
intptr_t CreateMutex(void *attributes, int initial_owner, const char *name)
{
    int fd = open_lock_file(name);
    if (fd < 0)
        return 0;
    flock(fd, LOCK_EX | LOCK_NB);
    return (intptr_t)fd + 1;
}
