/*
 * Stand-in for the native codec library (dxcodec.dll) that CodecApi binds
 * through NativeLibrary. The real library is its maker's and cannot be had
 * here; this one exports the same seven functions and compresses frames
 * with zlib. Build: gcc -shared -fPIC -o stubs/libdxcodec.so stubs/dxcodec.c -lz
 */
#include <stdint.h>
#include <zlib.h>

#define DX_VERSION 0x0100
#define DX_MAX_SESSIONS 64

#define DX_ERR_LEVEL -1
#define DX_ERR_VERSION -2
#define DX_ERR_SESSIONS -3
#define DX_ERR_HANDLE -4
#define DX_ERR_BUFFER -5

enum { FREE_SLOT, ENCODER, DECODER };

struct encode_options { int width; short depth; int quality; };
struct session_header { int version; int flags; int buffer_size; };
struct session_config { int version, flags, channels, offset, bitrate, reserved, buffer_size; };
struct open_config { int version; void *handle; };

static int level = Z_DEFAULT_COMPRESSION;
static int kinds[DX_MAX_SESSIONS];

int dxOpen(const struct encode_options *options)
{
    if (options->quality < Z_DEFAULT_COMPRESSION || options->quality > Z_BEST_COMPRESSION)
        return DX_ERR_LEVEL;
    level = options->quality;
    return 0;
}

void dxReset(void)
{
    level = Z_DEFAULT_COMPRESSION;
}

/* A handle is the slot number plus one, so that no handle is zero. */
static int open_session(struct open_config *config, int kind)
{
    int i;
    if (config->version != DX_VERSION)
        return DX_ERR_VERSION;
    for (i = 0; i < DX_MAX_SESSIONS; i++) {
        if (kinds[i] == FREE_SLOT) {
            kinds[i] = kind;
            config->handle = (void *)(intptr_t)(i + 1);
            return 0;
        }
    }
    return DX_ERR_SESSIONS;
}

static int session_is(void *handle, int kind)
{
    intptr_t slot = (intptr_t)handle - 1;
    return slot >= 0 && slot < DX_MAX_SESSIONS && kinds[slot] == kind;
}

int dxEncode(struct open_config *config)
{
    return open_session(config, ENCODER);
}

int dxDecode(struct open_config *config)
{
    return open_session(config, DECODER);
}

void dxClose(void *handle)
{
    if (session_is(handle, ENCODER) || session_is(handle, DECODER))
        kinds[(intptr_t)handle - 1] = FREE_SLOT;
}

int dxEncodeFrame(void *handle, const struct session_header *header,
                  const unsigned char *buffer, int length, unsigned char *frame)
{
    uLongf written = (uLongf)header->buffer_size;
    if (!session_is(handle, ENCODER))
        return DX_ERR_HANDLE;
    if (compress2(frame, &written, buffer, (uLong)length, level) != Z_OK)
        return DX_ERR_BUFFER;
    return (int)written;
}

int dxDecodeFrame(void *handle, const struct session_config *config,
                  const unsigned char *buffer, int length, unsigned char *frame)
{
    uLongf written = (uLongf)config->buffer_size;
    if (!session_is(handle, DECODER))
        return DX_ERR_HANDLE;
    if (uncompress(frame, &written, buffer, (uLong)length) != Z_OK)
        return DX_ERR_BUFFER;
    return (int)written;
}
