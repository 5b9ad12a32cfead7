/*
 * Stand-in for the Windows API INI functions GetPrivateProfileString and
 * WritePrivateProfileString (KERNEL32.DLL), which do not exist on Linux.
 * Loaded into the program with LD_PRELOAD; Mono then finds these symbols in
 * the running process. Section and key names compare without case, as on
 * Windows; backslashes in the file name are taken as folder separators.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define LINE_MAX_LEN 4096

static void to_path(const char *file, char *path, size_t size)
{
  size_t i;
  for (i = 0; file[i] != '\0' && i + 1 < size; i++)
    path[i] = (file[i] == '\\') ? '/' : file[i];
  path[i] = '\0';
}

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

/* Section name of a "[name]" line (trimmed, in place), or NULL. */
static char *section_of(char *line)
{
  char *s = trim(line), *close;
  if (*s != '[' || (close = strchr(s, ']')) == NULL)
    return NULL;
  *close = '\0';
  return trim(s + 1);
}

/* Splits a "key=value" line in place; returns the key, or NULL. */
static char *key_of(char *line, char **value)
{
  char *eq = strchr(line, '=');
  if (eq == NULL)
    return NULL;
  *eq = '\0';
  *value = trim(eq + 1);
  return trim(line);
}

unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def,
                                     char *ret, unsigned int size, const char *file)
{
  char path[LINE_MAX_LEN], line[LINE_MAX_LEN];
  const char *found = def ? def : "";
  char *value = NULL, *name;
  int in_section = 0;
  FILE *fp;
  size_t len;

  to_path(file, path, sizeof path);
  fp = fopen(path, "r");
  while (fp != NULL && fgets(line, sizeof line, fp) != NULL)
  {
    if ((name = section_of(line)) != NULL)
      in_section = strcasecmp(name, app) == 0;
    else if (in_section && (name = key_of(line, &value)) != NULL && strcasecmp(name, key) == 0)
    {
      found = value;
      break;
    }
  }
  if (fp != NULL)
    fclose(fp);
  if (size == 0)
    return 0;
  len = strlen(found);
  if (len > size - 1)
    len = size - 1;
  memcpy(ret, found, len);
  ret[len] = '\0';
  return (unsigned int)len;
}

unsigned int WritePrivateProfileString(const char *app, const char *key, const char *str,
                                       const char *file)
{
  char path[LINE_MAX_LEN], line[LINE_MAX_LEN], copy[LINE_MAX_LEN];
  char *value, *name, *out = NULL;
  size_t out_len = 0;
  int in_section = 0, done = 0;
  FILE *fp, *mem;

  to_path(file, path, sizeof path);
  mem = open_memstream(&out, &out_len);
  if (mem == NULL)
    return 0;
  fp = fopen(path, "r");
  while (fp != NULL && fgets(line, sizeof line, fp) != NULL)
  {
    strcpy(copy, line);
    if ((name = section_of(copy)) != NULL)
    {
      if (in_section && !done)
      {
        fprintf(mem, "%s=%s\n", key, str);
        done = 1;
      }
      in_section = strcasecmp(name, app) == 0;
    }
    else if (in_section && !done && (name = key_of(copy, &value)) != NULL && strcasecmp(name, key) == 0)
    {
      fprintf(mem, "%s=%s\n", key, str);
      done = 1;
      continue;
    }
    fputs(line, mem);
    if (strchr(line, '\n') == NULL)
      fputc('\n', mem);
  }
  if (fp != NULL)
    fclose(fp);
  if (!done)
  {
    if (!in_section)
      fprintf(mem, "[%s]\n", app);
    fprintf(mem, "%s=%s\n", key, str);
  }
  fclose(mem);

  fp = fopen(path, "w");
  if (fp == NULL)
  {
    free(out);
    return 0;
  }
  fwrite(out, 1, out_len, fp);
  fclose(fp);
  free(out);
  return 1;
}
