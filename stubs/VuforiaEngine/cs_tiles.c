/*
 * Stand-in for the native engine library: its 3D tiles tile sets and point clouds (the cs3DTiles* and
 * csPointCloud* functions that the wrapper's VuCesiumTiles imports and the code calls).
 * A tile set is a packed file (a zip, such as "<dataset>_occlusion.3dt", read with libzip) or a
 * folder. Its tileset.json sits at its root; tile contents are entries named by their path inside it.
 * A point cloud is a 3D tiles .pnts entry: a 28-byte header ("pnts", version, byte length, feature
 * table JSON and binary lengths, batch table JSON and binary lengths), the feature table JSON with
 * POINTS_LENGTH and the byteOffset of each attribute, then the feature table binary. It reads
 * POSITION and NORMAL (float32 x3) and RGB (uint8 x3); the batch table is not read.
 */
#define _POSIX_C_SOURCE 200809L
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <json-c/json.h>
#include <zip.h>

#include "cs_gltf.h"

typedef struct
{
    char* root;            /* the folder, or NULL for a packed file */
    zip_t* zip;
    pthread_mutex_t lock;  /* tiles are loaded from several threads at once */
    char* tileSet;         /* the text of tileset.json, NULL when there is none */
} CsTiles;

typedef struct
{
    int32_t vertexCount;
    CsAttributeList attributes;
} CsPointCloud;

/* ---- tile sets ---- */

static uint8_t* readFolderEntry(CsTiles* t, const char* entryPath, size_t* size)
{
    char* path = malloc(strlen(t->root) + strlen(entryPath) + 2);
    sprintf(path, "%s/%s", t->root, entryPath);
    FILE* f = fopen(path, "rb");
    free(path);
    uint8_t* data = NULL;
    long length;
    if (f && fseek(f, 0, SEEK_END) == 0 && (length = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0)
    {
        data = malloc((size_t)length + 1);
        if (data)
            *size = fread(data, 1, (size_t)length, f);
    }
    if (f)
        fclose(f);
    return data;
}

static uint8_t* readZipEntry(CsTiles* t, const char* entryPath, size_t* size)
{
    zip_stat_t info;
    uint8_t* data = NULL;
    pthread_mutex_lock(&t->lock);
    zip_file_t* f = zip_stat(t->zip, entryPath, 0, &info) == 0 ? zip_fopen(t->zip, entryPath, 0) : NULL;
    if (f)
    {
        data = malloc(info.size + 1);
        zip_int64_t read = zip_fread(f, data, info.size);
        *size = read > 0 ? (size_t)read : 0;
        zip_fclose(f);
        if (read < 0)
        {
            free(data);
            data = NULL;
        }
    }
    pthread_mutex_unlock(&t->lock);
    return data;
}

uint8_t* csTilesRead(void* tiles, const char* entryPath, size_t* size, int32_t* error)
{
    CsTiles* t = tiles;
    *error = CS_ERROR_FILE_LOAD_FAILED;
    if (!t || !entryPath)
        return NULL;
    while (strncmp(entryPath, "./", 2) == 0)
        entryPath += 2;
    uint8_t* data = t->root ? readFolderEntry(t, entryPath, size) : readZipEntry(t, entryPath, size);
    if (data)
    {
        data[*size] = 0;
        *error = CS_ERROR_NONE;
    }
    return data;
}

/* Opens the tile set at path: a folder, or a packed file. */
int32_t cs3DTilesCreate(void** tiles, const char* path, int32_t storageType, int32_t* error)
{
    /* The caller passes a path already resolved for its storage type. */
    (void)storageType;
    struct stat info;
    int zipError;
    zip_t* zip = NULL;
    *tiles = NULL;
    *error = CS_ERROR_FILE_LOAD_FAILED;
    if (!path || stat(path, &info) != 0)
        return CS_FAILURE;
    if (!S_ISDIR(info.st_mode) && !(zip = zip_open(path, ZIP_RDONLY, &zipError)))
    {
        *error = zipError == ZIP_ER_NOZIP || zipError == ZIP_ER_INCONS ? CS_ERROR_INVALID_FORMAT : CS_ERROR_FILE_LOAD_FAILED;
        return CS_FAILURE;
    }
    CsTiles* t = calloc(1, sizeof(CsTiles));
    t->root = zip ? NULL : strdup(path);
    t->zip = zip;
    pthread_mutex_init(&t->lock, NULL);
    size_t size;
    int32_t tileSetError;
    t->tileSet = (char*)csTilesRead(t, "tileset.json", &size, &tileSetError);
    *tiles = t;
    *error = CS_ERROR_NONE;
    return CS_SUCCESS;
}

int32_t cs3DTilesHasTileSet(void* tiles)
{
    return tiles && ((CsTiles*)tiles)->tileSet ? CS_TRUE : CS_FALSE;
}

int32_t cs3DTilesGetTileSet(void* tiles, const char** jsonTextBuffer)
{
    if (!tiles || !((CsTiles*)tiles)->tileSet)
        return CS_FAILURE;
    *jsonTextBuffer = ((CsTiles*)tiles)->tileSet;
    return CS_SUCCESS;
}

int32_t cs3DTilesDestroy(void* tiles)
{
    CsTiles* t = tiles;
    if (!t)
        return CS_FAILURE;
    if (t->zip)
        zip_discard(t->zip);
    pthread_mutex_destroy(&t->lock);
    free(t->root);
    free(t->tileSet);
    free(t);
    return CS_SUCCESS;
}

/* ---- point clouds ---- */

static void destroyPointCloud(CsPointCloud* pc)
{
    for (int a = 0; a < CS_ATTRIBUTE_COUNT; a++)
        free(pc->attributes.items[a].data.bytes);
    free(pc);
}

/* Copies the feature table attribute `key` (count elements of `elementSize` bytes) out of bin. */
static int32_t readAttribute(CsPointCloud* pc, json_object* table, const uint8_t* bin, size_t binSize,
                             const char* key, int name, int32_t componentType, size_t elementSize)
{
    json_object *semantic, *offset;
    if (!json_object_object_get_ex(table, key, &semantic))
        return CS_ERROR_NONE;
    int64_t byteOffset = json_object_object_get_ex(semantic, "byteOffset", &offset) ? json_object_get_int64(offset) : 0;
    size_t bytes = (size_t)pc->vertexCount * elementSize;
    if (byteOffset < 0 || (size_t)byteOffset > binSize || bytes > binSize - (size_t)byteOffset)
        return CS_ERROR_INVALID_FORMAT;
    CsAttribute* attribute = &pc->attributes.items[name];
    attribute->present = 1;
    attribute->componentType = componentType;
    attribute->dataType = 3; /* VEC3 */
    attribute->data.size = (int32_t)bytes;
    attribute->data.bytes = malloc(bytes + 1);
    memcpy(attribute->data.bytes, bin + byteOffset, bytes);
    return CS_ERROR_NONE;
}

int32_t csPointCloudCreate(void** pointCloud, void* tiles, const char* entryPath, int32_t* error)
{
    size_t size = 0;
    *pointCloud = NULL;
    uint8_t* data = csTilesRead(tiles, entryPath, &size, error);
    if (!data)
        return CS_FAILURE;
    size_t jsonSize = size >= 28 ? le32(data + 12) : 0, binSize = size >= 28 ? le32(data + 16) : 0;
    json_object *table = NULL, *length;
    if (size >= 28 && memcmp(data, "pnts", 4) == 0 && jsonSize <= size - 28 && binSize <= size - 28 - jsonSize)
    {
        json_tokener* tokener = json_tokener_new();
        table = json_tokener_parse_ex(tokener, (const char*)data + 28, (int)jsonSize);
        json_tokener_free(tokener);
    }
    int64_t count = json_object_object_get_ex(table, "POINTS_LENGTH", &length) ? json_object_get_int64(length) : -1;
    CsPointCloud* pc = calloc(1, sizeof(CsPointCloud));
    pc->vertexCount = (int32_t)count;
    const uint8_t* bin = data + 28 + jsonSize;
    *error = count < 0 || count > INT32_MAX / 12 ? CS_ERROR_INVALID_FORMAT : CS_ERROR_NONE;
    if (!*error)
        *error = readAttribute(pc, table, bin, binSize, "POSITION", CS_POSITION, 5126, 12);
    if (!*error)
        *error = readAttribute(pc, table, bin, binSize, "NORMAL", CS_NORMAL, 5126, 12);
    if (!*error)
        *error = readAttribute(pc, table, bin, binSize, "RGB", CS_COLOR, 5121, 3);
    if (!*error && !pc->attributes.items[CS_POSITION].present)
        *error = CS_ERROR_INVALID_FORMAT;
    json_object_put(table);
    free(data);
    if (*error)
    {
        destroyPointCloud(pc);
        return CS_FAILURE;
    }
    *pointCloud = pc;
    return CS_SUCCESS;
}

int32_t csPointCloudGetVertexCount(void* pointCloud, int32_t* vertexCount)
{
    if (!pointCloud)
        return CS_FAILURE;
    *vertexCount = ((CsPointCloud*)pointCloud)->vertexCount;
    return CS_SUCCESS;
}

int32_t csPointCloudGetAttributeList(void* pointCloud, void** attributes)
{
    if (!pointCloud)
        return CS_FAILURE;
    *attributes = &((CsPointCloud*)pointCloud)->attributes;
    return CS_SUCCESS;
}

int32_t csPointCloudDestroy(void* pointCloud)
{
    if (!pointCloud)
        return CS_FAILURE;
    destroyPointCloud(pointCloud);
    return CS_SUCCESS;
}
