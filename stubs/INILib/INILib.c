/*
 * Stand-in for Library\INILib, the native INI-file library that Settings, TranslatorFull and
 * FileNaming call through DllImport (no registry serves it). It does the real work on INI files
 * as on Windows: "\" in a path is a separator, file, section and key names match without regard
 * to case, a missing file, section or key gives the default, a write keeps the rest of the file.
 * Lists are joined with "\r\n"; returned strings are malloc'd (Mono frees them).
 */
#include <ctype.h>
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct
{
    char **lines;
    int count;
} ini_file;

/* the path with "/" for "\", its file name matched without regard to case when it exists so */
static char *local_path(const char *ini)
{
    char *path = strdup(ini), *slash, *dir_name;
    DIR *dir;
    struct dirent *entry;
    for (char *c = path; *c; c++)
        if (*c == '\\') *c = '/';
    slash = strrchr(path, '/');
    dir_name = slash ? strndup(path, slash - path + 1) : strdup("./");
    if ((dir = opendir(dir_name)) != NULL)
    {
        while ((entry = readdir(dir)) != NULL)
            if (strcasecmp(entry->d_name, slash ? slash + 1 : path) == 0)
            {
                strcpy(slash ? slash + 1 : path, entry->d_name);
                break;
            }
        closedir(dir);
    }
    free(dir_name);
    return path;
}

static void load(const char *ini, ini_file *f)
{
    char *path = local_path(ini), buffer[65536];
    FILE *file = fopen(path, "r");
    f->lines = NULL;
    f->count = 0;
    free(path);
    if (file == NULL) return;
    while (fgets(buffer, sizeof buffer, file) != NULL)
    {
        buffer[strcspn(buffer, "\r\n")] = 0;
        f->lines = realloc(f->lines, (f->count + 1) * sizeof(char *));
        f->lines[f->count++] = strdup(buffer);
    }
    fclose(file);
}

static void save(const char *ini, ini_file *f)
{
    char *path = local_path(ini);
    FILE *file = fopen(path, "w");
    free(path);
    if (file == NULL) return;
    for (int i = 0; i < f->count; i++)
        fprintf(file, "%s\r\n", f->lines[i]);
    fclose(file);
}

static void release(ini_file *f)
{
    for (int i = 0; i < f->count; i++)
        free(f->lines[i]);
    free(f->lines);
}

/* a copy of s[0..length) without the blanks around it */
static char *trimmed(const char *s, size_t length)
{
    while (length > 0 && isspace((unsigned char)*s)) { s++; length--; }
    while (length > 0 && isspace((unsigned char)s[length - 1])) length--;
    return strndup(s, length);
}

/* the section name of a "[name]" line, else NULL */
static char *section_name(const char *line)
{
    char *t = trimmed(line, strlen(line)), *name = NULL;
    size_t length = strlen(t);
    if (length >= 2 && t[0] == '[' && t[length - 1] == ']') name = trimmed(t + 1, length - 2);
    free(t);
    return name;
}

/* the key of a "key=value" line, else NULL */
static char *key_name(const char *line)
{
    const char *equals = strchr(line, '=');
    char *t = trimmed(line, strlen(line));
    int entry = equals != NULL && t[0] != ';' && t[0] != '#' && t[0] != '[';
    free(t);
    return entry ? trimmed(line, equals - line) : NULL;
}

/* the line of the section's header, or -1; *end is the line after its last line */
static int find_section(ini_file *f, const char *section, int *end)
{
    int start = -1;
    for (int i = 0; i < f->count; i++)
    {
        char *name = section_name(f->lines[i]);
        if (name != NULL && start >= 0)
        {
            free(name);
            *end = i;
            return start;
        }
        if (name != NULL && strcasecmp(name, section) == 0) start = i;
        free(name);
    }
    *end = f->count;
    return start;
}

static int find_key(ini_file *f, int start, int end, const char *ident)
{
    for (int i = start + 1; i < end; i++)
    {
        char *key = key_name(f->lines[i]);
        int found = key != NULL && strcasecmp(key, ident) == 0;
        free(key);
        if (found) return i;
    }
    return -1;
}

char *ReadString(const char *ini, const char *section, const char *ident, const char *defaultValue)
{
    ini_file f;
    int end, start, line;
    char *value;
    load(ini, &f);
    start = find_section(&f, section, &end);
    line = start < 0 ? -1 : find_key(&f, start, end, ident);
    if (line < 0) value = strdup(defaultValue ? defaultValue : "");
    else
    {
        const char *equals = strchr(f.lines[line], '=') + 1;
        value = trimmed(equals, strlen(equals));
    }
    release(&f);
    return value;
}

void WriteString(const char *ini, const char *section, const char *ident, const char *constantValue)
{
    ini_file f;
    int end, start, line;
    size_t length = strlen(ident) + strlen(constantValue ? constantValue : "") + 2;
    char *entry = malloc(length);
    snprintf(entry, length, "%s=%s", ident, constantValue ? constantValue : "");
    load(ini, &f);
    start = find_section(&f, section, &end);
    f.lines = realloc(f.lines, (f.count + 3) * sizeof(char *));
    if (start < 0)
    {
        size_t header = strlen(section) + 3;
        if (f.count > 0 && f.lines[f.count - 1][0] != 0) f.lines[f.count++] = strdup("");
        f.lines[f.count] = malloc(header);
        snprintf(f.lines[f.count++], header, "[%s]", section);
        f.lines[f.count++] = entry;
    }
    else if ((line = find_key(&f, start, end, ident)) >= 0)
    {
        free(f.lines[line]);
        f.lines[line] = entry;
    }
    else
    {
        while (end - 1 > start && f.lines[end - 1][0] == 0) end--;
        memmove(f.lines + end + 1, f.lines + end, (f.count - end) * sizeof(char *));
        f.lines[end] = entry;
        f.count++;
    }
    save(ini, &f);
    release(&f);
}

int ReadInteger(const char *ini, const char *section, const char *ident, int defaultValue)
{
    char *value = ReadString(ini, section, ident, ""), *end;
    long number = strtol(value, &end, 10);
    int result = (end == value || *end != 0) ? defaultValue : (int)number;
    free(value);
    return result;
}

void WriteInteger(const char *ini, const char *section, const char *ident, int constantValue)
{
    char value[16];
    snprintf(value, sizeof value, "%d", constantValue);
    WriteString(ini, section, ident, value);
}

/* the section names (section == NULL), or the keys or key=value lines of one section */
static char *read_list(const char *ini, const char *section, int withValues)
{
    ini_file f;
    int end, start = -1;
    size_t length = 0;
    char *list = strdup("");
    load(ini, &f);
    if (section != NULL) start = find_section(&f, section, &end);
    for (int i = start + 1; section == NULL ? i < f.count : (start >= 0 && i < end); i++)
    {
        char *item = section == NULL ? section_name(f.lines[i]) : key_name(f.lines[i]);
        if (item == NULL) continue;
        const char *equals = withValues ? strchr(f.lines[i], '=') + 1 : "";
        char *value = trimmed(equals, strlen(equals));
        list = realloc(list, length + strlen(item) + strlen(value) + 4);
        length += sprintf(list + length, withValues ? "%s=%s\r\n" : "%s%s\r\n", item, value);
        free(item);
        free(value);
    }
    release(&f);
    return list;
}

char *ReadSections(const char *ini)
{
    return read_list(ini, NULL, 0);
}

char *ReadSection(const char *ini, const char *section)
{
    return read_list(ini, section, 0);
}

char *ReadSectionValues(const char *ini, const char *section)
{
    return read_list(ini, section, 1);
}
