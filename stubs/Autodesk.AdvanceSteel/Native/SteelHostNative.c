/* Stand-in for the native libraries of the steel drawing host (its loader, the drawing database
 * library's entry points and the two Windows loader calls), which the steel add-in calls through
 * P/Invoke; the drawing host is not rebuilt, so its set-up calls do nothing and report success,
 * and a library is loaded and searched with the system's own loader. */
#include <dlfcn.h>
#include <stddef.h>

int SetupEnvironmentForRevit(void) { return 0; }

int LoadAdvanceSteel(int setupHostApp) { return 0; }

int Initialize(void) { return 0; }

/* Called by its decorated name, which the add-in's configuration maps to this one. */
int acdbInitializeManagedLayer(void) { return 0; }

/* Sets the default graphics context; gives back the one set before. */
void *acdbSetDefaultAcGiContext(void *context)
{
    static void *current = NULL;
    void *previous = current;
    current = context;
    return previous;
}

/* The library of that name, or none when it can't be loaded. */
void *LoadLibrary(const char *fileName) { return dlopen(fileName, RTLD_NOW); }

void *GetProcAddress(void *module, const char *procName) { return module ? dlsym(module, procName) : NULL; }
