/* Stand-in for the Morpho fingerprint library (Dlls\MorphoCBM.dll): its readers
   are the lines of the device folder's file "readers", and the thumb on the
   sensor is the template in hex digits of its file "finger"; no file, no finger.
   A verify or enroll waits for the finger, as the device does, until one is
   there, the dialog cancels it, or WAIT_LIMIT_MS pass. */
#include <unistd.h>
#include "devices.h"

#define TEMPLATE_SIZE 512
#define IMAGE_SIDE 64
#define WAIT_STEP_MS 50
#define WAIT_LIMIT_MS 30000

typedef struct { char cRdrName[READER_NAME]; int iNbrRdr; } CBM_RdrName;
typedef struct { int bViewer; int iTemplateType; } CBM_Property;
typedef struct { void *hAsyncMsg; void *hStatusMsg; void *hViewer; } CBM_DlgItem;

static CBM_Property property;
static CBM_DlgItem dialog;
static unsigned char captured[TEMPLATE_SIZE];
static int capturedLength = 0;
static volatile int cancelled = 0;

/* Reads the finger on the sensor; returns its template's length, 0 for none. */
static int read_finger(void)
{
    char *finger = device_file("finger");

    capturedLength = finger == NULL ? 0 : hex_bytes(finger, captured, TEMPLATE_SIZE);
    free(finger);
    return capturedLength;
}

/* Waits for a finger on the sensor; returns its template's length, 0 for none. */
static int capture(void)
{
    int waited;

    cancelled = 0;
    for (waited = 0; read_finger() == 0 && !cancelled && waited < WAIT_LIMIT_MS; waited += WAIT_STEP_MS)
        usleep(WAIT_STEP_MS * 1000);
    return capturedLength;
}

/* Cancels the capture that waits, if any: the dialog's verify of 1-byte templates, or enroll with flag 1. */
static int cancel(void)
{
    cancelled = 1;
    return 1;
}

/* Whether the captured template equals THUMB over LENGTH bytes. */
static int matches(const unsigned char *thumb, int length)
{
    int i;

    if (capturedLength > length || memcmp(thumb, captured, capturedLength) != 0)
        return 0;
    for (i = capturedLength; i < length; i++)
        if (thumb[i] != 0)
            return 0;
    return 1;
}

int CBM_Init(void)
{
    return 0;
}

int CBM_EnumerateReader(CBM_RdrName *readers)
{
    char names[MAX_READERS][READER_NAME];
    int count = device_readers(names), i;

    for (i = 0; i < count; i++)
    {
        memcpy(readers[i].cRdrName, names[i], READER_NAME);
        readers[i].iNbrRdr = count;
    }
    return 0;
}

int CBM_OpenReader(int portNo, const unsigned char *readerName)
{
    char names[MAX_READERS][READER_NAME];
    int count = device_readers(names), i;

    for (i = 0; i < count; i++)
        if (strncmp(names[i], (const char *)readerName, READER_NAME) == 0)
            return 0;
    return 1;
}

int CBM_CloseReader(void)
{
    return 0;
}

int CBM_SetProperty(const CBM_Property *prop)
{
    property = *prop;
    return 0;
}

int CBM_SetDialog(const CBM_DlgItem *dlgItem)
{
    dialog = *dlgItem;
    return 0;
}

int CBM_MorphoVerify(const unsigned char *leftThumb, int leftLength, const unsigned char *rightThumb, int rightLength)
{
    if (leftLength == 1 && rightLength == 1)
        return cancel();
    if (capture() == 0)
        return 1;
    return matches(leftThumb, leftLength) || matches(rightThumb, rightLength) ? 0 : 1;
}

/* Copies the finger's template into THUMB; a flag of 1 cancels. */
int CBM_MorphoEnroll(unsigned char *thumb, int *flag)
{
    if (*flag == 1)
        return cancel();
    if (capture() == 0)
        return 1;
    memcpy(thumb, captured, capturedLength);
    return 0;
}

/* An 8-bit grey BMP of the last captured finger, drawn from its template's bytes. */
int CBM_MorphoGetBMPImage(unsigned char *image, int *size)
{
    const int offset = 14 + 40 + 256 * 4, pixels = IMAGE_SIDE * IMAGE_SIDE;
    unsigned int header[13] = { offset + pixels, 0, offset, 40, IMAGE_SIDE, IMAGE_SIDE, 1 | 8 << 16, 0, pixels, 2835, 2835, 256, 0 };
    int i;

    if (capturedLength == 0)
        return 1;
    image[0] = 'B';
    image[1] = 'M';
    memcpy(image + 2, header, sizeof header);
    for (i = 0; i < 256; i++)
    {
        image[54 + i * 4] = image[55 + i * 4] = image[56 + i * 4] = (unsigned char)i;
        image[57 + i * 4] = 0;
    }
    for (i = 0; i < pixels; i++)
        image[offset + i] = captured[(i / IMAGE_SIDE + i % IMAGE_SIDE) % capturedLength] ^ (unsigned char)(i / IMAGE_SIDE);
    *size = offset + pixels;
    return 0;
}
