/* Shared by the device stand-ins: reads the files of the device folder that the
   environment variable MYKAD_DEVICES names, on every call. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_READERS 100
#define READER_NAME 100

/* The whole file NAME of the device folder, or NULL when there is none. */
static char *device_file(const char *name)
{
    const char *folder = getenv("MYKAD_DEVICES");
    char path[4096];
    char *text;
    long length;
    FILE *file;

    if (folder == NULL)
        return NULL;
    snprintf(path, sizeof path, "%s/%s", folder, name);
    file = fopen(path, "rb");
    if (file == NULL)
        return NULL;
    fseek(file, 0, SEEK_END);
    length = ftell(file);
    fseek(file, 0, SEEK_SET);
    text = calloc(length + 1, 1);
    fread(text, 1, length, file);
    fclose(file);
    return text;
}

/* The attached readers, one a line of the file "readers"; returns their count. */
static int device_readers(char names[MAX_READERS][READER_NAME])
{
    char *text = device_file("readers"), *line, *rest;
    int count = 0;

    if (text == NULL)
        return 0;
    for (line = strtok_r(text, "\r\n", &rest); line != NULL && count < MAX_READERS; line = strtok_r(NULL, "\r\n", &rest))
    {
        memset(names[count], 0, READER_NAME);
        strncpy(names[count++], line, READER_NAME - 1);
    }
    free(text);
    return count;
}

/* Hex digits to at most MAX bytes; returns how many were written. */
static int hex_bytes(const char *hex, unsigned char *bytes, int max)
{
    unsigned int value;
    int count = 0, used;

    while (count < max && sscanf(hex, " %2x%n", &value, &used) == 1)
    {
        bytes[count++] = (unsigned char)value;
        hex += used;
    }
    return count;
}
