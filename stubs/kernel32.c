/*
 * Stand-in for the Windows kernel32 INI call that Mono lacks: GetPrivateProfileString, the only
 * one the program calls, with the Windows semantics (section and key matched ignoring case,
 * value trimmed and stripped of enclosing quotes, the default when the file, section or key is
 * missing, the result copied into the caller's buffer and cut to size - 1 characters). Built as
 * libkernel32.so; Mono finds it for [DllImport("kernel32")] through LD_LIBRARY_PATH.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

static char *unquote(char *s)
{
    size_t n = strlen(s);
    if (n >= 2 && (*s == '"' || *s == '\'') && s[n - 1] == *s) {
        s[n - 1] = '\0';
        s++;
    }
    return s;
}

static int copy_out(const char *value, char *buffer, int size)
{
    int n = (int)strlen(value);
    if (size <= 0)
        return 0;
    if (n > size - 1)
        n = size - 1;
    memcpy(buffer, value, n);
    buffer[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buffer, int size, const char *file)
{
    char line[4096];
    int in_section = 0;
    FILE *f = file ? fopen(file, "r") : NULL;

    if (f) {
        while (fgets(line, sizeof line, f)) {
            char *s = trim(line);
            char *eq;
            if (*s == '[') {
                char *close = strchr(s, ']');
                if (close)
                    *close = '\0';
                in_section = strcasecmp(trim(s + 1), section) == 0;
            } else if (in_section && *s != ';' && (eq = strchr(s, '=')) != NULL) {
                *eq = '\0';
                if (strcasecmp(trim(s), key) == 0) {
                    fclose(f);
                    return copy_out(unquote(trim(eq + 1)), buffer, size);
                }
            }
        }
        fclose(f);
    }
    return copy_out(def ? def : "", buffer, size);
}
