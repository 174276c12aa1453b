/*
 * Stand-in for the native engine library: its glTF 2.0 / 3D tiles reader (the cs* functions that
 * the wrapper's VuCesiumTiles imports and the code calls).
 * It reads a .gltf (JSON, with data-URI or external buffers) or a .glb file with json-c, and hands
 * out its scenes, nodes (with their 16-float column-major matrix), meshes (one per glTF primitive),
 * vertex attributes, indices, materials, textures, samplers and images (PNG, decoded in cs_png.c with libpng).
 * Scenes and meshes load from a raw file, or from a tile set (cs_tiles.c) by a path inside it.
 * Everything a scenes handle hands out lives until csScenesDestroy, a mesh's until csMeshDestroy.
 */
#define _POSIX_C_SOURCE 200809L
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <json-c/json.h>

#include "cs_gltf.h"

/* ---- the objects behind the handles ---- */

typedef struct Block
{
    struct Block* next;
    max_align_t data[];
} Block;

typedef struct
{
    void** items;
    int32_t count;
} CsList;

typedef struct
{
    int32_t minFilter, wrapS, wrapT;
} CsSampler;

typedef struct
{
    const uint8_t* bytes;
    size_t size;
    int decoded;
    VuImage image;
} CsTextureSource;

typedef struct
{
    char* name;
    CsTextureSource* source;
    CsSampler* sampler;
} CsTexture;

typedef struct
{
    char* name;
    float baseColorFactor[4];
    CsTexture* baseColorTexture;
} CsMaterial;

typedef struct
{
    int32_t vertexCount, indexCount, indexType;
    uint8_t* indices;
    int32_t indexBytes;
    CsAttributeList attributes;
    CsMaterial* material;
} CsMesh;

typedef struct
{
    float values[16];
} CsMatrix;

typedef struct
{
    char* name;
    CsMatrix matrix;
    CsList children;
    CsList* meshes;
} CsNode;

typedef struct
{
    char* name;
    CsList nodes;
} CsScene;

typedef struct
{
    CsList scenes;
    CsTextureSource* sources;
    int sourceCount;
    Block* blocks;
    CsMesh* firstMesh;
} CsScenes;

/* A mesh of its own (csMeshCreate): a copy of its file's first mesh, and the scenes that hold its data. */
typedef struct
{
    CsMesh mesh;
    CsScenes* scenes;
} CsOwnedMesh;

/* ---- loading ---- */

typedef struct
{
    CsScenes* scenes;
    void* tiles;
    json_object* json;
    char* dir;
    const uint8_t** buffers;
    size_t* bufferSizes;
    CsMesh** meshes;
    CsList* meshLists;
    CsMaterial* materials;
    CsMaterial* defaultMaterial;
    CsTexture* textures;
    CsSampler* samplers;
    int error;
} Loader;

/* Allocates zeroed memory that the scenes own. */
static void* own(CsScenes* s, size_t size)
{
    Block* block = calloc(1, sizeof(Block) + size);
    if (!block)
        abort();
    block->next = s->blocks;
    s->blocks = block;
    return block->data;
}

static void destroyScenes(CsScenes* s)
{
    for (int i = 0; i < s->sourceCount; i++)
        free(s->sources[i].image.info.buffer);
    while (s->blocks)
    {
        Block* next = s->blocks->next;
        free(s->blocks);
        s->blocks = next;
    }
    free(s);
}

static uint8_t* readFile(CsScenes* s, const char* path, size_t* size)
{
    FILE* f = fopen(path, "rb");
    if (!f)
        return NULL;
    uint8_t* data = NULL;
    long length;
    if (fseek(f, 0, SEEK_END) == 0 && (length = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0)
    {
        data = own(s, (size_t)length + 1);
        if (fread(data, 1, (size_t)length, f) != (size_t)length)
            data = NULL;
        *size = (size_t)length;
    }
    fclose(f);
    return data;
}

/* Reads a file, or an entry of a tile set when tiles is given, into memory the scenes own. */
static uint8_t* readAt(CsScenes* s, void* tiles, const char* path, size_t* size)
{
    if (!tiles)
        return readFile(s, path, size);
    int32_t error;
    uint8_t* bytes = csTilesRead(tiles, path, size, &error);
    uint8_t* data = bytes ? memcpy(own(s, *size + 1), bytes, *size) : NULL;
    free(bytes);
    return data;
}

static char* joinPath(CsScenes* s, const char* dir, const char* name)
{
    char* path = own(s, strlen(dir) + strlen(name) + 2);
    sprintf(path, name[0] == '/' || dir[0] == '\0' ? "%.0s%s" : "%s/%s", dir, name);
    return path;
}

static json_object* get(json_object* o, const char* key)
{
    json_object* value = NULL;
    return o && json_object_object_get_ex(o, key, &value) ? value : NULL;
}

static int getInt(json_object* o, const char* key, int fallback)
{
    json_object* value = get(o, key);
    return value ? json_object_get_int(value) : fallback;
}

static int length(json_object* array)
{
    return json_object_is_type(array, json_type_array) ? (int)json_object_array_length(array) : 0;
}

static json_object* item(json_object* o, const char* key, int index)
{
    json_object* array = get(o, key);
    return index >= 0 && index < length(array) ? json_object_array_get_idx(array, index) : NULL;
}

static char* getName(Loader* L, json_object* o)
{
    json_object* name = get(o, "name");
    if (!name)
        return NULL;
    const char* text = json_object_get_string(name);
    return strcpy(own(L->scenes, strlen(text) + 1), text);
}

static void getFloats(json_object* o, const char* key, float* values, int count)
{
    json_object* array = get(o, key);
    for (int i = 0; i < count && i < length(array); i++)
        values[i] = (float)json_object_get_double(json_object_array_get_idx(array, i));
}

static uint8_t* decodeBase64(CsScenes* s, const char* text, size_t* size)
{
    static const char ALPHABET[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    uint8_t* out = own(s, strlen(text) / 4 * 3 + 3);
    uint32_t acc = 0;
    int accBits = 0;
    size_t n = 0;
    for (const char* p = text; *p && *p != '='; p++)
    {
        const char* at = strchr(ALPHABET, *p);
        if (!at)
            return NULL;
        acc = (acc << 6) | (uint32_t)(at - ALPHABET);
        accBits += 6;
        if (accBits >= 8)
        {
            accBits -= 8;
            out[n++] = (uint8_t)(acc >> accBits);
        }
    }
    *size = n;
    return out;
}

/* Reads a buffer's or image's uri: a base64 data URI, or a file beside the glTF file. */
static const uint8_t* readUri(Loader* L, const char* uri, size_t* size)
{
    const uint8_t* data;
    if (strncmp(uri, "data:", 5) == 0)
    {
        const char* comma = strstr(uri, ";base64,");
        data = comma ? decodeBase64(L->scenes, comma + 8, size) : NULL;
        if (!data)
            L->error = CS_ERROR_INVALID_FORMAT;
        return data;
    }
    data = readAt(L->scenes, L->tiles, joinPath(L->scenes, L->dir, uri), size);
    if (!data)
        L->error = CS_ERROR_FILE_LOAD_FAILED;
    return data;
}

/* The bytes of a bufferView, checked against its buffer. */
static const uint8_t* viewBytes(Loader* L, json_object* view, size_t* size, int* stride)
{
    int buffer = getInt(view, "buffer", -1), offset = getInt(view, "byteOffset", 0), bytes = getInt(view, "byteLength", -1);
    if (!view || buffer < 0 || buffer >= length(get(L->json, "buffers")) || !L->buffers[buffer] || offset < 0 || bytes < 0
        || (size_t)offset + (size_t)bytes > L->bufferSizes[buffer])
    {
        L->error = CS_ERROR_INVALID_FORMAT;
        return NULL;
    }
    *size = (size_t)bytes;
    if (stride)
        *stride = getInt(view, "byteStride", 0);
    return L->buffers[buffer] + offset;
}

static int componentSize(int componentType)
{
    switch (componentType)
    {
    case 5120: case 5121: return 1;
    case 5122: case 5123: return 2;
    case 5125: case 5126: return 4;
    default: return 0;
    }
}

/* Copies an accessor's elements, tightly packed, into memory the scenes own. */
static uint8_t* readAccessor(Loader* L, int index, int32_t* count, int32_t* componentType, int32_t* dataType, int32_t* bytes)
{
    static const char* TYPES[] = { "SCALAR", "VEC2", "VEC3", "VEC4" };
    json_object* accessor = item(L->json, "accessors", index);
    const char* type = json_object_get_string(get(accessor, "type"));
    *componentType = getInt(accessor, "componentType", 0);
    *count = getInt(accessor, "count", -1);
    *dataType = 0;
    for (int i = 0; i < 4 && type; i++)
        if (strcmp(type, TYPES[i]) == 0)
            *dataType = i + 1;
    int elementSize = componentSize(*componentType) * *dataType;
    if (!accessor || elementSize == 0 || *count < 0)
    {
        L->error = CS_ERROR_INVALID_FORMAT;
        return NULL;
    }
    *bytes = elementSize * *count;
    uint8_t* out = own(L->scenes, (size_t)*bytes + 1);
    json_object* view = get(accessor, "bufferView");
    if (!view)
        return out; /* no buffer view: all zeros */
    size_t size;
    int stride;
    const uint8_t* src = viewBytes(L, item(L->json, "bufferViews", json_object_get_int(view)), &size, &stride);
    size_t offset = (size_t)getInt(accessor, "byteOffset", 0);
    stride = stride > 0 ? stride : elementSize;
    if (!src || (*count > 0 && offset + (size_t)stride * (*count - 1) + elementSize > size))
    {
        L->error = CS_ERROR_INVALID_FORMAT;
        return NULL;
    }
    for (int i = 0; i < *count; i++)
        memcpy(out + (size_t)i * elementSize, src + offset + (size_t)i * stride, elementSize);
    return out;
}

static void loadBuffers(Loader* L, const uint8_t* bin, size_t binSize)
{
    json_object* buffers = get(L->json, "buffers");
    int n = length(buffers);
    L->buffers = own(L->scenes, sizeof(uint8_t*) * (n + 1));
    L->bufferSizes = own(L->scenes, sizeof(size_t) * (n + 1));
    for (int i = 0; i < n && !L->error; i++)
    {
        json_object* buffer = json_object_array_get_idx(buffers, i);
        json_object* uri = get(buffer, "uri");
        if (uri)
            L->buffers[i] = readUri(L, json_object_get_string(uri), &L->bufferSizes[i]);
        else if (i == 0 && bin)
        {
            L->buffers[i] = bin;
            L->bufferSizes[i] = binSize;
        }
        else
            L->error = CS_ERROR_INVALID_FORMAT;
    }
}

static void loadMaterials(Loader* L)
{
    static const int32_t MIN_FILTERS[] = { 9728, 9729, 9984, 9985, 9986, 9987 };
    int n = length(get(L->json, "samplers"));
    /* The last one serves textures that name no sampler. */
    L->samplers = own(L->scenes, sizeof(CsSampler) * (n + 1));
    for (int i = 0; i <= n; i++)
    {
        json_object* sampler = item(L->json, "samplers", i);
        int minFilter = getInt(sampler, "minFilter", 9729);
        L->samplers[i].minFilter = 9729;
        for (int f = 0; f < 6; f++)
            if (minFilter == MIN_FILTERS[f])
                L->samplers[i].minFilter = minFilter;
        L->samplers[i].wrapS = getInt(sampler, "wrapS", 10497);
        L->samplers[i].wrapT = getInt(sampler, "wrapT", 10497);
    }

    CsScenes* s = L->scenes;
    s->sourceCount = length(get(L->json, "images"));
    s->sources = own(s, sizeof(CsTextureSource) * (s->sourceCount + 1));
    for (int i = 0; i < s->sourceCount && !L->error; i++)
    {
        json_object* image = item(L->json, "images", i);
        json_object* uri = get(image, "uri");
        CsTextureSource* source = &s->sources[i];
        if (uri)
            source->bytes = readUri(L, json_object_get_string(uri), &source->size);
        else
            source->bytes = viewBytes(L, item(L->json, "bufferViews", getInt(image, "bufferView", -1)), &source->size, NULL);
    }

    n = length(get(L->json, "textures"));
    L->textures = own(s, sizeof(CsTexture) * (n + 1));
    for (int i = 0; i < n && !L->error; i++)
    {
        json_object* texture = item(L->json, "textures", i);
        int source = getInt(texture, "source", -1), sampler = getInt(texture, "sampler", -1);
        L->textures[i].name = getName(L, texture);
        L->textures[i].source = source >= 0 && source < s->sourceCount ? &s->sources[source] : NULL;
        L->textures[i].sampler = &L->samplers[get(texture, "sampler") ? sampler : length(get(L->json, "samplers"))];
        if (!L->textures[i].source || (get(texture, "sampler") && (sampler < 0 || sampler >= length(get(L->json, "samplers")))))
            L->error = CS_ERROR_INVALID_FORMAT;
    }

    n = length(get(L->json, "materials"));
    L->materials = own(s, sizeof(CsMaterial) * (n + 1));
    for (int i = 0; i <= n && !L->error; i++)
    {
        /* The last one is glTF's default material, for primitives that name none. */
        json_object* material = item(L->json, "materials", i);
        json_object* pbr = get(material, "pbrMetallicRoughness");
        int texture = getInt(get(pbr, "baseColorTexture"), "index", -1);
        L->materials[i].name = getName(L, material);
        for (int c = 0; c < 4; c++)
            L->materials[i].baseColorFactor[c] = 1.0f;
        getFloats(pbr, "baseColorFactor", L->materials[i].baseColorFactor, 4);
        if (texture >= length(get(L->json, "textures")))
            L->error = CS_ERROR_INVALID_FORMAT;
        else if (texture >= 0)
            L->materials[i].baseColorTexture = &L->textures[texture];
    }
    L->defaultMaterial = &L->materials[n];
}

static const char* ATTRIBUTE_KEYS[CS_ATTRIBUTE_COUNT] = { "POSITION", "NORMAL", "COLOR_0", "TEXCOORD_0" };

static CsMesh* loadPrimitive(Loader* L, json_object* primitive)
{
    CsMesh* mesh = own(L->scenes, sizeof(CsMesh));
    json_object* attributes = get(primitive, "attributes");
    mesh->vertexCount = -1;
    for (int a = 0; a < CS_ATTRIBUTE_COUNT && !L->error; a++)
    {
        json_object* accessor = get(attributes, ATTRIBUTE_KEYS[a]);
        if (!accessor)
            continue;
        CsAttribute* attribute = &mesh->attributes.items[a];
        int32_t count;
        attribute->data.bytes = readAccessor(L, json_object_get_int(accessor), &count, &attribute->componentType,
                                             &attribute->dataType, &attribute->data.size);
        attribute->present = attribute->data.bytes != NULL;
        if (mesh->vertexCount < 0) /* POSITION comes first */
            mesh->vertexCount = count;
    }
    if (mesh->vertexCount < 0)
        mesh->vertexCount = 0;
    json_object* indices = get(primitive, "indices");
    if (indices && !L->error)
    {
        int32_t dataType;
        mesh->indices = readAccessor(L, json_object_get_int(indices), &mesh->indexCount, &mesh->indexType, &dataType, &mesh->indexBytes);
        if (dataType != 1 || mesh->indexType == 5126)
            L->error = CS_ERROR_INVALID_FORMAT;
    }
    if (L->materials)
    {
        int material = getInt(primitive, "material", -1);
        if (material >= length(get(L->json, "materials")))
            L->error = CS_ERROR_INVALID_FORMAT;
        mesh->material = material >= 0 ? &L->materials[material] : L->defaultMaterial;
    }
    return mesh;
}

static void loadMeshes(Loader* L)
{
    int n = length(get(L->json, "meshes"));
    L->meshLists = own(L->scenes, sizeof(CsList) * (n + 1));
    for (int m = 0; m < n && !L->error; m++)
    {
        json_object* primitives = get(item(L->json, "meshes", m), "primitives");
        CsList* list = &L->meshLists[m];
        list->count = length(primitives);
        list->items = own(L->scenes, sizeof(void*) * (list->count + 1));
        for (int p = 0; p < list->count && !L->error; p++)
            list->items[p] = loadPrimitive(L, json_object_array_get_idx(primitives, p));
    }
    L->scenes->firstMesh = n > 0 && L->meshLists[0].count > 0 ? L->meshLists[0].items[0] : NULL;
}

/* Column-major T * R * S of a node that gives no matrix. */
static void composeMatrix(json_object* node, float* m)
{
    float t[3] = { 0, 0, 0 }, q[4] = { 0, 0, 0, 1 }, s[3] = { 1, 1, 1 };
    getFloats(node, "translation", t, 3);
    getFloats(node, "rotation", q, 4);
    getFloats(node, "scale", s, 3);
    float x = q[0], y = q[1], z = q[2], w = q[3];
    float r[9] = { 1 - 2 * (y * y + z * z), 2 * (x * y + z * w), 2 * (x * z - y * w),
                   2 * (x * y - z * w), 1 - 2 * (x * x + z * z), 2 * (y * z + x * w),
                   2 * (x * z + y * w), 2 * (y * z - x * w), 1 - 2 * (x * x + y * y) };
    for (int c = 0; c < 3; c++)
    {
        for (int row = 0; row < 3; row++)
            m[c * 4 + row] = r[c * 3 + row] * s[c];
        m[c * 4 + 3] = 0;
        m[12 + c] = t[c];
    }
    m[15] = 1;
}

/* Fills a node list from an array of node indices. */
static void nodeList(Loader* L, CsList* list, json_object* indices, CsNode* nodes, int nodeCount)
{
    list->count = length(indices);
    list->items = own(L->scenes, sizeof(void*) * (list->count + 1));
    for (int i = 0; i < list->count; i++)
    {
        int index = json_object_get_int(json_object_array_get_idx(indices, i));
        if (index < 0 || index >= nodeCount)
            L->error = CS_ERROR_INVALID_FORMAT;
        else
            list->items[i] = &nodes[index];
    }
}

static void loadScenes(Loader* L)
{
    static CsList noMeshes;
    json_object* jsonNodes = get(L->json, "nodes");
    int n = length(jsonNodes), meshCount = length(get(L->json, "meshes"));
    CsNode* nodes = own(L->scenes, sizeof(CsNode) * (n + 1));
    char* isChild = own(L->scenes, (size_t)n + 1);
    for (int i = 0; i < n && !L->error; i++)
    {
        json_object* node = json_object_array_get_idx(jsonNodes, i);
        int mesh = getInt(node, "mesh", -1);
        nodes[i].name = getName(L, node);
        if (get(node, "matrix"))
            getFloats(node, "matrix", nodes[i].matrix.values, 16);
        else
            composeMatrix(node, nodes[i].matrix.values);
        nodeList(L, &nodes[i].children, get(node, "children"), nodes, n);
        for (int c = 0; c < nodes[i].children.count && !L->error; c++)
            isChild[(CsNode*)nodes[i].children.items[c] - nodes] = 1;
        if (mesh >= meshCount)
            L->error = CS_ERROR_INVALID_FORMAT;
        nodes[i].meshes = mesh >= 0 ? &L->meshLists[mesh] : &noMeshes;
    }

    json_object* jsonScenes = get(L->json, "scenes");
    CsList* scenes = &L->scenes->scenes;
    scenes->count = jsonScenes ? length(jsonScenes) : 1;
    scenes->items = own(L->scenes, sizeof(void*) * (scenes->count + 1));
    for (int i = 0; i < scenes->count && !L->error; i++)
    {
        CsScene* scene = own(L->scenes, sizeof(CsScene));
        scenes->items[i] = scene;
        if (jsonScenes)
        {
            json_object* jsonScene = json_object_array_get_idx(jsonScenes, i);
            scene->name = getName(L, jsonScene);
            nodeList(L, &scene->nodes, get(jsonScene, "nodes"), nodes, n);
            continue;
        }
        /* A file without scenes shows its root nodes as one scene. */
        scene->nodes.items = own(L->scenes, sizeof(void*) * (n + 1));
        for (int k = 0; k < n; k++)
            if (!isChild[k])
                scene->nodes.items[scene->nodes.count++] = &nodes[k];
    }
}

/* Loads the glTF file at path, or the entry at path of a tile set when tiles is given. */
static int32_t load(void** out, void* tiles, const char* path, int withMaterials, int32_t* error)
{
    Loader L = { 0 };
    size_t size = 0, jsonSize, binSize = 0;
    L.scenes = calloc(1, sizeof(CsScenes));
    L.tiles = tiles;
    *out = NULL;
    const uint8_t* data = path ? readAt(L.scenes, tiles, path, &size) : NULL;
    const uint8_t *text = data, *bin = NULL;
    jsonSize = size;
    if (!data)
        L.error = CS_ERROR_FILE_LOAD_FAILED;
    else if (size >= 20 && memcmp(data, "glTF", 4) == 0)
    {
        /* .glb: a 12-byte header, the JSON chunk, then an optional BIN chunk. */
        jsonSize = le32(data + 12);
        text = data + 20;
        if (le32(data + 16) != 0x4E4F534A || jsonSize > size - 20)
            L.error = CS_ERROR_INVALID_FORMAT;
        else if (20 + jsonSize + 8 <= size && le32(data + 24 + jsonSize) == 0x004E4942)
        {
            bin = data + 28 + jsonSize;
            binSize = le32(data + 20 + jsonSize);
            if (binSize > size - 28 - jsonSize)
                L.error = CS_ERROR_INVALID_FORMAT;
        }
    }
    if (!L.error)
    {
        json_tokener* tokener = json_tokener_new();
        L.json = json_tokener_parse_ex(tokener, (const char*)text, (int)jsonSize);
        json_tokener_free(tokener);
        if (!json_object_is_type(L.json, json_type_object))
            L.error = CS_ERROR_INVALID_FORMAT;
    }
    if (!L.error)
    {
        const char* slash = strrchr(path, '/');
        L.dir = own(L.scenes, strlen(path) + 1);
        if (slash)
            memcpy(L.dir, path, (size_t)(slash - path));
        loadBuffers(&L, bin, binSize);
    }
    if (!L.error && withMaterials)
        loadMaterials(&L);
    if (!L.error)
        loadMeshes(&L);
    if (!L.error)
        loadScenes(&L);
    json_object_put(L.json);
    *error = L.error;
    if (L.error)
    {
        destroyScenes(L.scenes);
        return CS_FAILURE;
    }
    *out = L.scenes;
    return CS_SUCCESS;
}

/* ---- exports: scenes and meshes (tile sets are in cs_tiles.c) ---- */

static int32_t loadFromTiles(void** scenes, void* tiles, const char* entryPath, int withMaterials, int32_t* error)
{
    if (!tiles || !entryPath)
    {
        *scenes = NULL;
        *error = CS_ERROR_FILE_LOAD_FAILED;
        return CS_FAILURE;
    }
    return load(scenes, tiles, entryPath, withMaterials, error);
}

int32_t csScenesLoad(void** scenes, void* tiles, const char* entryPath, int32_t* error)
{
    return loadFromTiles(scenes, tiles, entryPath, 1, error);
}

int32_t csScenesLoadWithoutMaterials(void** scenes, void* tiles, const char* entryPath, int32_t* error)
{
    return loadFromTiles(scenes, tiles, entryPath, 0, error);
}

int32_t csScenesLoadFromRawFile(void** scenes, const char* path, int32_t storageType, int32_t* error)
{
    (void)storageType;
    return load(scenes, NULL, path, 1, error);
}

int32_t csScenesLoadWithoutMaterialsFromRawFile(void** scenes, const char* path, int32_t storageType, int32_t* error)
{
    (void)storageType;
    return load(scenes, NULL, path, 0, error);
}

int32_t csScenesDestroy(void* scenes)
{
    if (!scenes)
        return CS_FAILURE;
    destroyScenes(scenes);
    return CS_SUCCESS;
}

/* A mesh entry of a tile set (a .glb or .gltf): its first mesh, read without materials. */
int32_t csMeshCreate(void** mesh, void* tiles, const char* entryPath, int32_t* error)
{
    CsScenes* scenes;
    *mesh = NULL;
    if (loadFromTiles((void**)&scenes, tiles, entryPath, 0, error) != CS_SUCCESS)
        return CS_FAILURE;
    if (!scenes->firstMesh)
    {
        destroyScenes(scenes);
        *error = CS_ERROR_INVALID_FORMAT;
        return CS_FAILURE;
    }
    CsOwnedMesh* owned = malloc(sizeof(CsOwnedMesh));
    owned->mesh = *scenes->firstMesh;
    owned->scenes = scenes;
    *mesh = owned;
    return CS_SUCCESS;
}

int32_t csMeshDestroy(void* mesh)
{
    if (!mesh)
        return CS_FAILURE;
    destroyScenes(((CsOwnedMesh*)mesh)->scenes);
    free(mesh);
    return CS_SUCCESS;
}

/* ---- exports: getters ---- */

/* A getter fails on a null handle (or when `ok` is false) and otherwise writes one value out. */
#define GETTER(function, Type, OutType, ok, value) \
    int32_t function(void* handle, OutType* out) \
    { \
        Type* h = handle; \
        if (!h || !(ok)) \
            return CS_FAILURE; \
        *out = (value); \
        return CS_SUCCESS; \
    }

/* A list element getter, for the scene, node and mesh lists. */
#define ELEMENT(function, list) \
    int32_t function(void* handle, int32_t element, void** out) \
    { \
        CsList* l = handle ? (list) : NULL; \
        if (!l || element < 0 || element >= l->count) \
            return CS_FAILURE; \
        *out = l->items[element]; \
        return CS_SUCCESS; \
    }

GETTER(csSceneListGetSize, CsScenes, int32_t, 1, h->scenes.count)
ELEMENT(csSceneListGetElement, &((CsScenes*)handle)->scenes)
GETTER(csSceneGetName, CsScene, const char*, h->name, h->name)
GETTER(csSceneGetNodeList, CsScene, void*, 1, &h->nodes)
GETTER(csNodeListGetSize, CsList, int32_t, 1, h->count)
ELEMENT(csNodeListGetElement, handle)
GETTER(csNodeGetNodeList, CsNode, void*, 1, &h->children)
GETTER(csNodeGetMeshList, CsNode, void*, 1, h->meshes)
GETTER(csNodeGetMatrix, CsNode, void*, 1, &h->matrix)
GETTER(csNodeGetName, CsNode, const char*, h->name, h->name)
GETTER(csMatrixGetValues, CsMatrix, float*, 1, h->values)

GETTER(csMeshListGetSize, CsList, int32_t, 1, h->count)
ELEMENT(csMeshListGetElement, handle)
GETTER(csMeshGetVertexCount, CsMesh, int32_t, 1, h->vertexCount)
GETTER(csMeshGetIndexCount, CsMesh, int32_t, 1, h->indexCount)
GETTER(csMeshGetIndexType, CsMesh, int32_t, h->indices, h->indexType)
GETTER(csMeshGetAttributeList, CsMesh, void*, 1, &h->attributes)
GETTER(csMeshGetMaterial, CsMesh, void*, h->material, h->material)
GETTER(csAttributeGetComponentType, CsAttribute, int32_t, 1, h->componentType)
GETTER(csAttributeGetDataType, CsAttribute, int32_t, 1, h->dataType)
GETTER(csAttributeGetAttributeData, CsAttribute, void*, 1, &h->data)

GETTER(csMaterialGetBaseColorFactor, CsMaterial, float*, 1, h->baseColorFactor)
GETTER(csMaterialGetBaseColorTexture, CsMaterial, void*, h->baseColorTexture, h->baseColorTexture)
GETTER(csMaterialGetName, CsMaterial, const char*, h->name, h->name)
GETTER(csTextureGetName, CsTexture, const char*, h->name, h->name)
GETTER(csTextureGetSource, CsTexture, void*, 1, h->source)
GETTER(csTextureGetSampler, CsTexture, void*, 1, h->sampler)
GETTER(csSamplerGetMinFilter, CsSampler, int32_t, 1, h->minFilter)
GETTER(csSamplerGetWrapS, CsSampler, int32_t, 1, h->wrapS)
GETTER(csSamplerGetWrapT, CsSampler, int32_t, 1, h->wrapT)

int32_t csMeshHasIndices(void* mesh) { return mesh && ((CsMesh*)mesh)->indices ? CS_TRUE : CS_FALSE; }
int32_t csMeshHasMaterial(void* mesh) { return mesh && ((CsMesh*)mesh)->material ? CS_TRUE : CS_FALSE; }
int32_t csMaterialHasBaseColorTexture(void* material) { return material && ((CsMaterial*)material)->baseColorTexture ? CS_TRUE : CS_FALSE; }

int32_t csAttributeListGetElementByName(void* list, int32_t attributeName, void** attribute)
{
    if (!list || attributeName < 0 || attributeName >= CS_ATTRIBUTE_COUNT || !((CsAttributeList*)list)->items[attributeName].present)
        return CS_FAILURE;
    *attribute = &((CsAttributeList*)list)->items[attributeName];
    return CS_SUCCESS;
}

/* ---- exports: copies into caller buffers, images ---- */

static int32_t copyBytes(const uint8_t* bytes, int32_t size, void* buffer, int32_t bufferSize)
{
    if (!bytes || !buffer || bufferSize < size)
        return CS_FAILURE;
    memcpy(buffer, bytes, (size_t)size);
    return CS_SUCCESS;
}

int32_t csMeshCopyIndexData(void* mesh, void* buffer, int32_t bufferSize)
{
    return mesh ? copyBytes(((CsMesh*)mesh)->indices, ((CsMesh*)mesh)->indexBytes, buffer, bufferSize) : CS_FAILURE;
}

int32_t csAttributeDataCopyData(void* data, void* buffer, int32_t bufferSize)
{
    return data ? copyBytes(((CsAttributeData*)data)->bytes, ((CsAttributeData*)data)->size, buffer, bufferSize) : CS_FAILURE;
}

/* Decodes the image on first request; it fails for images other than PNGs. */
int32_t csTextureSourceGetImage(void* textureSource, VuImage** image)
{
    CsTextureSource* source = textureSource;
    if (!source)
        return CS_FAILURE;
    if (!source->decoded && csDecodePng(source->bytes, source->size, &source->image) != 0)
        return CS_FAILURE;
    source->decoded = 1;
    *image = &source->image;
    return CS_SUCCESS;
}
