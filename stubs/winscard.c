/* Stand-in for PC/SC (winscard.dll): the attached readers are the lines of the
   device folder's file "readers". */
#include "devices.h"

#define SCARD_S_SUCCESS 0
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002E

int SCardEstablishContext(unsigned int scope, int notUsed1, int notUsed2, int *context)
{
    *context = 1;
    return SCARD_S_SUCCESS;
}

/* The readers as a NUL-separated, double-NUL-ended list; filled when *length is large enough. */
int SCardListReadersA(int context, const char *groups, unsigned char *readers, unsigned int *length)
{
    char names[MAX_READERS][READER_NAME];
    char list[MAX_READERS * READER_NAME + 1];
    unsigned int needed = 0;
    int count = device_readers(names), i;

    if (count == 0)
        return SCARD_E_NO_READERS_AVAILABLE;
    for (i = 0; i < count; i++)
    {
        strcpy(list + needed, names[i]);
        needed += strlen(names[i]) + 1;
    }
    list[needed++] = '\0';
    if (readers != NULL && *length >= needed)
        memcpy(readers, list, needed);
    *length = needed;
    return SCARD_S_SUCCESS;
}
