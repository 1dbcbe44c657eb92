/*
 * Stands in for Windows Installer (msi.dll): the four entry points ProductUpdater calls
 * (MsiSetInternalUI, MsiSetExternalUI, MsiInstallProduct, MsiEnableLog), built with gcc as a shared
 * library named msi.dll so that the DllImport("msi.dll") lines find it beside the program.
 *
 * A package is any file: installing it copies it, under its own name, into the folder that the
 * INSTALLDIR property of the command line names (INSTALLDIR="dir" or INSTALLDIR=dir). As Windows
 * Installer does, it reports through the external UI handler, for the message types its filter
 * holds: a progress reset (total = package size), the action start and data of the file copy, a
 * progress increment per block copied, and an error text when the install fails.
 * Returns 0, 1619 when the package cannot be opened, 1603 when the copy fails.
 * Strings passed in are UTF-8 (on Linux a DllImport with CharSet.Auto marshals UTF-8 and finds the plain
 * names); the handler gets UTF-16, as its delegate marshals LPTStr, which .NET reads as UTF-16 everywhere.
 */
#include <iconv.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

typedef int (*INSTALLUI_HANDLER)(void *context, unsigned int messageType, const unsigned short *message);

#define INSTALLMESSAGE_ERROR 0x01000000u
#define INSTALLMESSAGE_ACTIONSTART 0x08000000u
#define INSTALLMESSAGE_ACTIONDATA 0x09000000u
#define INSTALLMESSAGE_PROGRESS 0x0A000000u

static unsigned int ui_level = 1; /* INSTALLUILEVEL_DEFAULT */
static INSTALLUI_HANDLER ui_handler;
static unsigned int ui_filter;
static void *ui_context;
static unsigned int log_mode;
static char log_file[4096];

static void message(unsigned int type, const char *text)
{
    unsigned int bit = 1u << (type >> 24);
    if (ui_handler && (ui_filter & bit)) {
        unsigned short wide[8300] = {0};
        char *in = (char *)text, *out = (char *)wide;
        size_t inLeft = strlen(text), outLeft = sizeof wide - sizeof wide[0];
        iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
        iconv(cd, &in, &inLeft, &out, &outLeft);
        iconv_close(cd);
        ui_handler(ui_context, type, wide);
    }
    if (log_file[0] && (log_mode & bit)) {
        FILE *log = fopen(log_file, "a");
        if (log) {
            fprintf(log, "%s\n", text);
            fclose(log);
        }
    }
}

unsigned int MsiSetInternalUI(unsigned int level, void **parentWindow)
{
    unsigned int previous = ui_level;
    ui_level = level;
    return previous;
}

INSTALLUI_HANDLER MsiSetExternalUI(INSTALLUI_HANDLER handler, unsigned int filter, void *context)
{
    INSTALLUI_HANDLER previous = ui_handler;
    ui_handler = handler;
    ui_filter = filter;
    ui_context = context;
    return previous;
}

unsigned int MsiEnableLog(unsigned int logMode, const char *logFile, unsigned int logAttributes)
{
    log_mode = logMode;
    snprintf(log_file, sizeof log_file, "%s", logFile ? logFile : "");
    if (log_file[0] && !(logAttributes & 1)) /* INSTALLLOGATTRIBUTES_APPEND */
        fclose(fopen(log_file, "w"));
    return 0;
}

/* Copies the value of INSTALLDIR (quoted or not) from the command line into dir. */
static int install_dir(const char *commandLine, char *dir, size_t size)
{
    const char *p = commandLine ? strstr(commandLine, "INSTALLDIR=") : NULL;
    size_t n;
    if (!p)
        return 0;
    p += strlen("INSTALLDIR=");
    n = *p == '"' ? strcspn(++p, "\"") : strcspn(p, " ");
    if (n == 0 || n >= size)
        return 0;
    memcpy(dir, p, n);
    dir[n] = '\0';
    return 1;
}

unsigned int MsiInstallProduct(const char *packagePath, const char *commandLine)
{
    char dir[4096], target[8192], text[8300], buffer[65536];
    const char *name = packagePath ? strrchr(packagePath, '/') : NULL;
    FILE *in, *out;
    size_t read;
    long size;
    int failed;

    in = packagePath ? fopen(packagePath, "rb") : NULL;
    if (!in) {
        snprintf(text, sizeof text, "This installation package could not be opened: %s", packagePath ? packagePath : "");
        message(INSTALLMESSAGE_ERROR, text);
        return 1619;
    }
    if (!install_dir(commandLine, dir, sizeof dir)) {
        fclose(in);
        message(INSTALLMESSAGE_ERROR, "The command line names no INSTALLDIR.");
        return 1603;
    }
    fseek(in, 0, SEEK_END);
    size = ftell(in);
    fseek(in, 0, SEEK_SET);
    name = name ? name + 1 : packagePath;
    snprintf(target, sizeof target, "%s/%s", dir, name);

    snprintf(text, sizeof text, "1: 0 2: %ld 3: 0 4: 0 ", size);
    message(INSTALLMESSAGE_PROGRESS, text);
    message(INSTALLMESSAGE_ACTIONSTART, "Action InstallFiles. Copying new files");
    snprintf(text, sizeof text, "File: %s, Directory: %s, Size: %ld", name, dir, size);
    message(INSTALLMESSAGE_ACTIONDATA, text);

    mkdir(dir, 0755);
    out = fopen(target, "wb");
    failed = out == NULL;
    while (!failed && (read = fread(buffer, 1, sizeof buffer, in)) > 0) {
        failed = fwrite(buffer, 1, read, out) != read;
        snprintf(text, sizeof text, "1: 2 2: %zu 3: 0 ", read);
        message(INSTALLMESSAGE_PROGRESS, text);
    }
    fclose(in);
    if (out && fclose(out) != 0)
        failed = 1;
    if (failed) {
        snprintf(text, sizeof text, "Could not write the file %s.", target);
        message(INSTALLMESSAGE_ERROR, text);
        return 1603;
    }
    return 0;
}
