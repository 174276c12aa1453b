/*
 * Stand-in for the native engine library: the device database reader.
 *
 * The stand-in reads databases in a plain text form of its own (not the real product's files):
 * one target per line,
 *
 *     <Kind> <name> <size values...> [<words...>]
 *
 *   Kind            size values                              words
 *   ImageTarget     width height                             -
 *   CylinderTarget  sideLength topDiameter bottomDiameter    -
 *   MultiTarget     x y z                                    -
 *   ModelTarget     x y z                                    names of its guide views
 *   VuMark          width height [originX originY]           user data of the template
 *   AreaTarget      x y z                                    -
 *   ValidationArea  x y z                                    labels it was trained with
 *
 * Sizes are in metres; names hold no blanks. `#` starts a comment that runs to the end of the
 * line; blank lines are skipped. A target's bounding box is centred on its origin and reaches
 * half its size to each side (an image lies in the x-y plane); its unique id is a hash of kind and
 * name. A model target buffer holds the same text.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "vu_engine.h"

static const struct { const char* kind; int32_t type; } sKinds[] = {
    { "ImageTarget", VU_IMAGE_TARGET }, { "CylinderTarget", VU_CYLINDER_TARGET },
    { "MultiTarget", VU_MULTI_TARGET }, { "ModelTarget", VU_MODEL_TARGET }, { "VuMark", VU_VUMARK },
    { "AreaTarget", VU_AREA_TARGET }, { "ValidationArea", VU_VALIDATION_AREA },
};

/* Parses one line into target; returns 0 for a blank/comment line, -1 for an unknown kind. */
static int parseLine(char* line, VuDatabaseTarget* target)
{
    char* hash = strchr(line, '#');
    if (hash) *hash = '\0';
    char* token = strtok(line, " \t\r\n");
    if (!token) return 0;
    memset(target, 0, sizeof(*target));
    for (size_t i = 0; i < sizeof(sKinds) / sizeof(sKinds[0]); ++i)
        if (strcmp(token, sKinds[i].kind) == 0) target->type = sKinds[i].type;
    if (!target->type) return -1;
    token = strtok(NULL, " \t\r\n");
    if (!token) return -1;
    VU_COPY(target->name, token);
    while ((token = strtok(NULL, " \t\r\n")) != NULL)
    {
        char* end;
        float value = strtof(token, &end);
        if (*end == '\0' && target->nWords == 0 && target->nValues < VU_DB_MAX_VALUES)
            target->values[target->nValues++] = value;
        else if (target->nWords < VU_DB_MAX_WORDS)
            VU_COPY(target->words[target->nWords++], token);
    }
    return 1;
}

int vuDatabaseParse(const char* text, size_t length, void (*visit)(const VuDatabaseTarget*, void*), void* context)
{
    char line[1024];
    VuDatabaseTarget target;
    int count = 0;
    for (size_t at = 0; text && at < length;)
    {
        size_t end = at;
        while (end < length && text[end] != '\n') ++end;
        size_t n = end - at < sizeof(line) - 1 ? end - at : sizeof(line) - 1;
        memcpy(line, text + at, n);
        line[n] = '\0';
        at = end + 1;
        int parsed = parseLine(line, &target);
        if (parsed < 0) return VU_DB_LOAD_ERROR;
        if (parsed == 0) continue;
        ++count;
        if (visit) visit(&target, context);
    }
    return count;
}

int vuDatabaseRead(const char* path, void (*visit)(const VuDatabaseTarget*, void*), void* context)
{
    FILE* file = path && *path ? fopen(path, "rb") : NULL;
    if (!file) return VU_DB_LOAD_ERROR;
    char* text = NULL;
    size_t length = 0, cap = 0, got;
    do
    {
        if (length + 4096 > cap) text = (char*)realloc(text, cap = cap * 2 + 4096);
        got = fread(text + length, 1, cap - length, file);
        length += got;
    } while (got > 0);
    fclose(file);
    int count = vuDatabaseParse(text, length, visit, context);
    free(text);
    return count;
}

typedef struct { int32_t type; const char* name; VuDatabaseTarget* found; int hit; } FindContext;

static void findVisit(const VuDatabaseTarget* target, void* context)
{
    FindContext* find = (FindContext*)context;
    if (!find->hit && target->type == find->type && strcmp(target->name, find->name) == 0)
    {
        *find->found = *target;
        find->hit = 1;
    }
}

int vuDatabaseFind(const char* path, const char* text, size_t length, int32_t type, const char* name,
                   VuDatabaseTarget* target)
{
    FindContext find = { type, name, target, 0 };
    if ((path ? vuDatabaseRead(path, findVisit, &find) : vuDatabaseParse(text, length, findVisit, &find)) < 0)
        return VU_DB_LOAD_ERROR;
    if (!name || !*name) return VU_DB_NO_NAME;
    return find.hit ? VU_DB_FOUND : VU_DB_NOT_FOUND;
}

void vuMakeUniqueId(int32_t type, const char* name, char* out)
{
    uint64_t a = 1469598103934665603ull, b = 1099511628211ull ^ (uint64_t)type;
    for (const char* c = name; c && *c; ++c)
    {
        a = (a ^ (uint8_t)*c) * 1099511628211ull;
        b = (b ^ (uint8_t)*c) * 6364136223846793005ull + 1442695040888963407ull;
    }
    snprintf(out, 33, "%016llx%016llx", (unsigned long long)a, (unsigned long long)b);
}
