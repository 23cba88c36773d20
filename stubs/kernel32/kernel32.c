/* Stand-in for kernel32.dll: the few Windows calls the suite P/Invokes, each doing the plain Linux equivalent,
   so the calling code stays as it is under Mono. Built by build.sh into libkernel32.so. */
#include <pthread.h>
#include <signal.h>
#include <string.h>
#include <unistd.h>

typedef int BOOL;
typedef BOOL (*HandlerRoutine)(unsigned int ctrlType);

/* Linux has no 8.3 names: a path's short and long forms are the path itself. Returns the length copied, or the
   buffer size needed (with the terminating zero) when the buffer is too small. */
static int copy_path(const char *path, char *buffer, int length)
{
    int n;
    if (path == NULL) return 0;
    n = (int)strlen(path);
    if (buffer == NULL || n + 1 > length) return n + 1;
    memcpy(buffer, path, n + 1);
    return n;
}

int GetShortPathName(const char *path, char *shortPath, int length) { return copy_path(path, shortPath, length); }
int GetLongPathName(const char *path, char *longPath, int length) { return copy_path(path, longPath, length); }

/* There is no console to detach from that would change anything here. */
BOOL FreeConsole(void) { return 1; }

/* dlopen's search path is fixed at start-up on Linux; the call is accepted and has no effect. */
BOOL SetDllDirectory(const char *path) { return 1; }

/* Keeps the thread's requested state and returns the previous one (ES_CONTINUOUS at start); nothing here puts
   the machine to sleep, so no more is needed. */
static __thread unsigned int executionState = 0x80000000u;
unsigned int SetThreadExecutionState(unsigned int flags)
{
    unsigned int previous = executionState;
    if (flags & 0x80000000u) executionState = flags;
    return previous;
}

/* Console control events are signals here: SIGINT is Ctrl-C (0), SIGHUP a closed terminal (2), SIGTERM a shutdown
   (6). The signal handler only writes to a pipe; a thread calls the registered handlers, newest first, until one
   returns TRUE, else the process ends as it would without them. */
#define MAX_HANDLERS 16
static HandlerRoutine handlers[MAX_HANDLERS];
static int handlerCount;
static int signalPipe[2] = { -1, -1 };
static pthread_mutex_t handlerLock = PTHREAD_MUTEX_INITIALIZER;

static void on_signal(int sig)
{
    unsigned char b = (unsigned char)sig;
    (void)!write(signalPipe[1], &b, 1);
}

static void *dispatch(void *unused)
{
    unsigned char sig;
    while (read(signalPipe[0], &sig, 1) == 1)
    {
        HandlerRoutine current[MAX_HANDLERS];
        int count, handled = 0;
        pthread_mutex_lock(&handlerLock);
        count = handlerCount;
        memcpy(current, handlers, sizeof handlers);
        pthread_mutex_unlock(&handlerLock);
        while (count > 0 && !handled) handled = current[--count](sig == SIGINT ? 0 : sig == SIGHUP ? 2 : 6);
        if (!handled) _exit(128 + sig);
    }
    return NULL;
}

static BOOL start_dispatch(void)
{
    pthread_t thread;
    struct sigaction sa;
    if (signalPipe[0] >= 0) return 1;
    if (pipe(signalPipe) != 0) return 0;
    if (pthread_create(&thread, NULL, dispatch, NULL) != 0) return 0;
    memset(&sa, 0, sizeof sa);
    sa.sa_handler = on_signal;
    sa.sa_flags = SA_RESTART;
    sigaction(SIGINT, &sa, NULL);
    sigaction(SIGHUP, &sa, NULL);
    sigaction(SIGTERM, &sa, NULL);
    return 1;
}

/* Adds or removes a handler; FALSE when it is NULL, the list is full, or (removing) it was never added. */
BOOL SetConsoleCtrlHandler(HandlerRoutine handler, BOOL add)
{
    BOOL ok = 0;
    int i;
    if (handler == NULL) return 0;
    pthread_mutex_lock(&handlerLock);
    if (add)
    {
        ok = handlerCount < MAX_HANDLERS && start_dispatch();
        if (ok) handlers[handlerCount++] = handler;
    }
    else
    {
        for (i = handlerCount - 1; i >= 0 && !ok; i--)
        {
            if (handlers[i] != handler) continue;
            memmove(&handlers[i], &handlers[i + 1], (handlerCount - i - 1) * sizeof handlers[0]);
            handlerCount--;
            ok = 1;
        }
    }
    pthread_mutex_unlock(&handlerLock);
    return ok;
}
