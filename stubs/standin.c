/* Stand-in for the Windows programs that the parts start: explorer, explorer.exe, msiexec.exe and
 * the tray client RedDrive.Tray.exe. Built under each of those names, so that another process sees
 * it by that name. It prints its name and arguments, appends the same line to the file named by
 * STUB_LOG when that is set, and stays running for a minute, as the real program would. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static void print(FILE *out, int argc, char **argv)
{
    const char *name = strrchr(argv[0], '/');
    fputs(name ? name + 1 : argv[0], out);
    for (int i = 1; i < argc; i++)
        fprintf(out, " %s", argv[i]);
    fputc('\n', out);
    fflush(out);
}

int main(int argc, char **argv)
{
    const char *log = getenv("STUB_LOG");
    FILE *out = log ? fopen(log, "a") : NULL;
    print(stdout, argc, argv);
    if (out)
        print(out, argc, argv), fclose(out);
    sleep(60);
    return 0;
}
