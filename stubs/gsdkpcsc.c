/* Stand-in for the MyKad reader library (Dlls\gsdkpcsc.dll): the card in the
   reader is the device folder's file "card", FIELD=value lines; no file, no card. */
#include "devices.h"

#define CARD_PRESENT 2

static int selected = 0;
static int connected = 0;

int OpenReader(void)
{
    selected = connected = 0;
    return 0;
}

int CloseReader(void)
{
    selected = connected = 0;
    return 0;
}

/* Selects an attached reader, named without its "IRIS " */
int SelectDevice(const char *readerName, int readerNameLen)
{
    char names[MAX_READERS][READER_NAME], *iris;
    int count = device_readers(names), i;

    selected = 0;
    for (i = 0; i < count; i++)
    {
        iris = strstr(names[i], "IRIS ");
        if (iris != NULL)
            memmove(iris, iris + 5, strlen(iris + 5) + 1);
        if (strlen(names[i]) == (size_t)readerNameLen && strncmp(names[i], readerName, readerNameLen) == 0)
            selected = 1;
    }
    return selected ? 0 : 1;
}

int CardDetect(int *state)
{
    char *card = device_file("card");

    if (card != NULL)
        *state = CARD_PRESENT;
    free(card);
    return selected ? 0 : 1;
}

int CardConnectA(void)
{
    char *card = device_file("card");

    connected = selected && card != NULL;
    free(card);
    return connected ? 0 : 1;
}

int CardDisconnect(void)
{
    connected = 0;
    return 0;
}

int SelectPTS(int speedIndex)
{
    return connected ? 0 : 1;
}

int SelJPNApp(void)
{
    return connected ? 0 : 1;
}

/* Copies FIELD of the card into DATA: text as ASCII space-padded to SIZE, binary from hex digits. */
static int read_field(const char *field, int size, int text, unsigned char *data)
{
    char *card = device_file("card"), *line, *rest, *value = NULL;
    size_t length = strlen(field);

    if (card == NULL || !connected)
    {
        free(card);
        return 1;
    }
    for (line = strtok_r(card, "\r\n", &rest); line != NULL; line = strtok_r(NULL, "\r\n", &rest))
        if (strncmp(line, field, length) == 0 && line[length] == '=')
            value = line + length + 1;
    if (value != NULL && text)
    {
        memset(data, ' ', size);
        memcpy(data, value, strlen(value) < (size_t)size ? strlen(value) : (size_t)size);
    }
    else if (value != NULL)
    {
        memset(data, 0, size);
        hex_bytes(value, data, size);
    }
    free(card);
    return value == NULL;
}

#define TEXT(field, size) int JPN_##field(unsigned char *data) { return read_field(#field, size, 1, data); }
#define BINARY(field, size) int JPN_##field(unsigned char *data) { return read_field(#field, size, 0, data); }

TEXT(OrgName, 150)
TEXT(GMPCName, 80)
TEXT(KPTName, 40)
TEXT(IDNum, 13)
TEXT(Gender, 1)
TEXT(OldIDNum, 8)
BINARY(BirthDate, 4)
TEXT(BirthPlace, 25)
BINARY(DateIssued, 4)
TEXT(Citizenship, 18)
TEXT(Race, 25)
TEXT(Religion, 11)
TEXT(EastMsian, 1)
TEXT(RJ, 2)
TEXT(KT, 2)
TEXT(OtherID, 11)
TEXT(Category, 1)
BINARY(CardVer, 1)
BINARY(GreenCardExpiry, 4)
TEXT(GreenCardNationality, 20)
TEXT(HandCode, 4)
BINARY(Photo, 4000)
BINARY(Thumb1, 598)
BINARY(Thumb2, 598)
TEXT(Address1, 30)
TEXT(Address2, 30)
TEXT(Address3, 30)
TEXT(City, 25)
BINARY(Postcode, 3)
TEXT(State, 30)
TEXT(SocsoNum, 9)
TEXT(Locality, 10)
BINARY(RegDate, 4)
