/* Stand-in for the handheld's coredll.dll (Windows CE system library), which cannot be had here.
 * Only the two functions the program calls: FindWindow knows the task bar window ("HHTaskBar"),
 * ShowWindow hides or shows it and reports each change of state on stderr. */
#include <stdio.h>
#include <stdint.h>

#define SW_HIDE 0
#define TASKBAR ((void *)1)

static int taskbar_visible = 1;

/* Class names arrive as UTF-16, as Windows CE passes them. */
void *FindWindow(const uint16_t *class_name, const uint16_t *window_name)
{
    const char *taskbar = "HHTaskBar";
    (void)window_name;
    if (class_name == NULL)
        return NULL;
    for (; *taskbar != '\0'; taskbar++, class_name++)
        if (*class_name != (uint16_t)*taskbar)
            return NULL;
    return *class_name == 0 ? TASKBAR : NULL;
}

int ShowWindow(void *window, int command)
{
    int was_visible = taskbar_visible;
    if (window != TASKBAR)
        return 0;
    taskbar_visible = command != SW_HIDE;
    if (taskbar_visible != was_visible)
        fprintf(stderr, taskbar_visible ? "task bar shown\n" : "task bar hidden\n");
    return was_visible;
}
