/* Stand-in for PC/SC (winscard.dll): the attached readers are the lines of the
   device folder's file "readers". Like the smart card service, it holds at most
   MAX_CONTEXTS contexts at once for a program. */
#include "devices.h"

#define SCARD_S_SUCCESS 0
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008
#define SCARD_E_NO_MEMORY 0x80100006
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002E
#define MAX_CONTEXTS 16

static int contexts = 0;

int SCardEstablishContext(unsigned int scope, int notUsed1, int notUsed2, int *context)
{
    if (contexts == MAX_CONTEXTS)
        return SCARD_E_NO_MEMORY;
    *context = ++contexts;
    return SCARD_S_SUCCESS;
}

int SCardReleaseContext(int context)
{
    contexts--;
    return SCARD_S_SUCCESS;
}

/* The readers as a NUL-separated, double-NUL-ended list: with no buffer, only its
   length; else filled when *length is large enough. */
int SCardListReadersA(int context, const char *groups, unsigned char *readers, unsigned int *length)
{
    char names[MAX_READERS][READER_NAME];
    char list[MAX_READERS * READER_NAME + 1];
    unsigned int needed = 0, given = *length;
    int count = device_readers(names), i;

    if (count == 0)
        return SCARD_E_NO_READERS_AVAILABLE;
    for (i = 0; i < count; i++)
    {
        strcpy(list + needed, names[i]);
        needed += strlen(names[i]) + 1;
    }
    list[needed++] = '\0';
    *length = needed;
    if (readers == NULL)
        return SCARD_S_SUCCESS;
    if (given < needed)
        return SCARD_E_INSUFFICIENT_BUFFER;
    memcpy(readers, list, needed);
    return SCARD_S_SUCCESS;
}
