/* Stand-in for the Windows DLL msacm32.dll (the Audio Compression Manager) that NAudio calls to
 * decode MP3 frames (mapped here by <dllmap> in NAudio.dll.config). A stream opened from an MPEG
 * audio format to 16-bit PCM hands the frames it is given to Debian's libmpg123 and returns the
 * samples it decodes; a stream of any other pair of formats is refused as ACM refuses a pair that no
 * driver converts. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* libmpg123.so.0, called through its exported functions (its header is not needed). */
typedef struct mpg123_handle_struct mpg123_handle;
mpg123_handle *mpg123_new(const char *decoder, int *error);
void mpg123_delete(mpg123_handle *mh);
int mpg123_open_feed(mpg123_handle *mh);
int mpg123_close(mpg123_handle *mh);
int mpg123_format_none(mpg123_handle *mh);
int mpg123_format(mpg123_handle *mh, long rate, int channels, int encodings);
int mpg123_feed(mpg123_handle *mh, const unsigned char *in, size_t size);
int mpg123_read(mpg123_handle *mh, void *outmemory, size_t outmemsize, size_t *done);
#define MPG123_ENC_SIGNED_16 0xD0
#define MPG123_NEW_FORMAT (-11)
#define MPG123_OK 0

#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define ACMERR_NOTPOSSIBLE 512
#define WAVE_FORMAT_PCM 1
#define WAVE_FORMAT_MPEGLAYER3 0x55
#define WAVE_FORMAT_MPEG 0x50
#define ACM_STREAMCONVERTF_START 0x10
#define ACM_STREAMSIZEF_DESTINATION 1

#pragma pack(push, 1)
typedef struct { uint16_t wFormatTag, nChannels; uint32_t nSamplesPerSec, nAvgBytesPerSec; uint16_t nBlockAlign, wBitsPerSample, cbSize; } WAVEFORMATEX;
#pragma pack(pop)
typedef struct {
    uint32_t cbStruct, fdwStatus; uintptr_t dwUser;
    uint8_t *pbSrc; uint32_t cbSrcLength, cbSrcLengthUsed; uintptr_t dwSrcUser;
    uint8_t *pbDst; uint32_t cbDstLength, cbDstLengthUsed; uintptr_t dwDstUser;
} ACMSTREAMHEADER;

typedef struct { mpg123_handle *mh; long rate; int channels; } Stream;

static int start_feed(Stream *s)
{
    if (mpg123_open_feed(s->mh) != MPG123_OK) return 0;
    mpg123_format_none(s->mh);
    return mpg123_format(s->mh, s->rate, s->channels, MPG123_ENC_SIGNED_16) == MPG123_OK;
}

/* Suggests 16-bit PCM of the source's rate and channels. */
int acmFormatSuggest(intptr_t driver, const WAVEFORMATEX *src, WAVEFORMATEX *dst, uint32_t size, uint32_t flags)
{
    if (!src || !dst || size < 16) return ACMERR_NOTPOSSIBLE;
    dst->wFormatTag = WAVE_FORMAT_PCM;
    dst->nChannels = src->nChannels;
    dst->nSamplesPerSec = src->nSamplesPerSec;
    dst->wBitsPerSample = 16;
    dst->nBlockAlign = (uint16_t)(2 * src->nChannels);
    dst->nAvgBytesPerSec = dst->nSamplesPerSec * dst->nBlockAlign;
    if (size >= sizeof(WAVEFORMATEX)) dst->cbSize = 0;
    return MMSYSERR_NOERROR;
}

int acmStreamOpen(intptr_t *handle, intptr_t driver, const WAVEFORMATEX *src, const WAVEFORMATEX *dst,
                  void *filter, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    if ((src->wFormatTag != WAVE_FORMAT_MPEGLAYER3 && src->wFormatTag != WAVE_FORMAT_MPEG)
        || dst->wFormatTag != WAVE_FORMAT_PCM || dst->wBitsPerSample != 16
        || dst->nChannels != src->nChannels || dst->nSamplesPerSec != src->nSamplesPerSec)
        return ACMERR_NOTPOSSIBLE;
    Stream *s = calloc(1, sizeof(Stream));
    int error = 0;
    s->rate = src->nSamplesPerSec;
    s->channels = src->nChannels;
    s->mh = mpg123_new(NULL, &error);
    if (!s->mh || !start_feed(s)) { if (s->mh) mpg123_delete(s->mh); free(s); return ACMERR_NOTPOSSIBLE; }
    *handle = (intptr_t)s;
    return MMSYSERR_NOERROR;
}

int acmStreamClose(intptr_t handle, uint32_t flags)
{
    Stream *s = (Stream *)handle;
    if (!s) return MMSYSERR_INVALHANDLE;
    mpg123_delete(s->mh);
    free(s);
    return MMSYSERR_NOERROR;
}

/* An MPEG audio frame holds at most 1152 samples a channel; the decoder may hold one frame back. */
int acmStreamSize(intptr_t handle, uint32_t input, uint32_t *output, uint32_t flags)
{
    Stream *s = (Stream *)handle;
    if (!s) return MMSYSERR_INVALHANDLE;
    *output = flags & ACM_STREAMSIZEF_DESTINATION ? input : (uint32_t)(4 * 1152 * 2 * s->channels) + input * 12;
    return MMSYSERR_NOERROR;
}

int acmStreamPrepareHeader(intptr_t handle, ACMSTREAMHEADER *h, uint32_t flags) { return handle ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE; }
int acmStreamUnprepareHeader(intptr_t handle, ACMSTREAMHEADER *h, uint32_t flags) { return handle ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE; }

int acmStreamReset(intptr_t handle, uint32_t flags)
{
    Stream *s = (Stream *)handle;
    if (!s) return MMSYSERR_INVALHANDLE;
    mpg123_close(s->mh);
    return start_feed(s) ? MMSYSERR_NOERROR : ACMERR_NOTPOSSIBLE;
}

/* Feeds the whole source and returns what the decoder gives, up to the destination's length. A
 * conversion flagged START begins a new stream (after a seek), dropping what was held back. */
int acmStreamConvert(intptr_t handle, ACMSTREAMHEADER *h, uint32_t flags)
{
    Stream *s = (Stream *)handle;
    if (!s) return MMSYSERR_INVALHANDLE;
    if (flags & ACM_STREAMCONVERTF_START) acmStreamReset(handle, 0);
    mpg123_feed(s->mh, h->pbSrc, h->cbSrcLength);
    h->cbSrcLengthUsed = h->cbSrcLength;
    size_t total = 0, done = 0;
    int r;
    do
    {
        done = 0;
        r = mpg123_read(s->mh, h->pbDst + total, h->cbDstLength - total, &done);
        total += done;
    } while ((r == MPG123_OK || r == MPG123_NEW_FORMAT) && total < h->cbDstLength);
    h->cbDstLengthUsed = (uint32_t)total;
    return MMSYSERR_NOERROR;
}
