/* Stand-in for the native classifier library Manto: image lists of labelled samples, classifiers
   of one mean template per class matched by normalized cross-correlation, searches and result
   sets. Objects sit in the handle table of libCvbImage.so (CvbImage.h). */
#define _GNU_SOURCE
#include <limits.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "CvbImage.h"

#define SIL_VERSION 1
#define MC_VERSION 1

typedef struct
{
  char *id;
  int count;
  intptr_t *samples; /* 1-plane images, one reference each */
} SilClass;

typedef struct
{
  int width, height, x, y, dimension, dAlpha, dX, dY;
  bool symmetries[4];
  int samplesPerImage, shiftX, shiftY, rotation, version;
  char *name, *excluded;
  intptr_t mask;
  int classCount;
  SilClass *classes;
} Sil;

static char *Copy(const char *text)
{
  return strdup(text ? text : "");
}

static void SetText(char **field, const char *text)
{
  free(*field);
  *field = Copy(text);
}

static bool Empty(const char *text)
{
  return !text || !*text;
}

/* ---- image lists ---- */

static Sil *SilOf(intptr_t handle)
{
  return HandleGet(handle, KIND_LIST);
}

static void DestroySil(void *object)
{
  Sil *sil = object;
  for (int c = 0; c < sil->classCount; c++)
  {
    for (int i = 0; i < sil->classes[c].count; i++)
      HandleRelease(sil->classes[c].samples[i], KIND_IMAGE);
    free(sil->classes[c].samples);
    free(sil->classes[c].id);
  }
  HandleRelease(sil->mask, KIND_IMAGE);
  free(sil->classes);
  free(sil->name);
  free(sil->excluded);
  free(sil);
}

/* A new empty list with the settings of another. */
static Sil *NewSil(const Sil *settings, intptr_t *handle)
{
  Sil *sil = malloc(sizeof(Sil));
  *sil = *settings;
  sil->name = Copy(settings->name);
  sil->excluded = Copy(settings->excluded);
  HandleShare(sil->mask, KIND_IMAGE);
  sil->classCount = 0;
  sil->classes = NULL;
  *handle = HandleAdd(KIND_LIST, sil, DestroySil);
  return sil;
}

static SilClass *FindClass(Sil *sil, const char *classID)
{
  for (int c = 0; sil && classID && c < sil->classCount; c++)
    if (strcmp(sil->classes[c].id, classID) == 0)
      return &sil->classes[c];
  return NULL;
}

static SilClass *ClassAt(Sil *sil, int classIndex)
{
  return sil && classIndex >= 1 && classIndex <= sil->classCount ? &sil->classes[classIndex - 1] : NULL;
}

/* Appends a sample (taking over one reference) to its class, which goes last when it is new. */
static void AppendSample(Sil *sil, const char *classID, intptr_t sample)
{
  SilClass *target = FindClass(sil, classID);
  if (!target)
  {
    sil->classes = realloc(sil->classes, (sil->classCount + 1) * sizeof(SilClass));
    target = &sil->classes[sil->classCount++];
    *target = (SilClass){ Copy(classID), 0, NULL };
  }
  target->samples = realloc(target->samples, (target->count + 1) * sizeof(intptr_t));
  target->samples[target->count++] = sample;
}

/* Takes a sample out of its class (the caller gets its reference); an emptied class is dropped. */
static intptr_t TakeSample(Sil *sil, SilClass *from, int index)
{
  intptr_t sample = from->samples[index];
  memmove(from->samples + index, from->samples + index + 1, (from->count - index - 1) * sizeof(intptr_t));
  if (--from->count == 0)
  {
    free(from->samples);
    free(from->id);
    int c = (int)(from - sil->classes);
    memmove(from, from + 1, (sil->classCount - c - 1) * sizeof(SilClass));
    sil->classCount--;
  }
  return sample;
}

static int SampleCount(Sil *sil)
{
  int total = 0;
  for (int c = 0; c < sil->classCount; c++)
    total += sil->classes[c].count;
  return total;
}

/* Cuts the list's sample rectangle with its top left at (left, top) out of img, as one plane. */
static intptr_t CutSample(Sil *sil, CvbImage *img, int left, int top)
{
  if (left < 0 || top < 0 || left + sil->width > img->width || top + sil->height > img->height)
    return 0;
  CvbImage *sample;
  intptr_t handle = NewImage(sil->width, sil->height, 1, &sample);
  for (int y = 0; y < sil->height; y++)
    for (int x = 0; x < sil->width; x++)
      sample->pixels[y * sil->width + x] = (unsigned char)ImageGray(img, left + x, top + y);
  return handle;
}

bool CreateImageList(int width, int height, int x, int y, int dimension, int maxDAlpha, int maxDX, int maxDY, intptr_t *sil)
{
  *sil = 0;
  if (width < 1 || height < 1)
    return false;
  Sil settings = { width, height, x, y, dimension, maxDAlpha, maxDX, maxDY, { true, false, false, false }, 1, 0, 0, 0, SIL_VERSION, "", "", 0, 0, NULL };
  NewSil(&settings, sil);
  return true;
}

void ShareImageList(intptr_t sil)
{
  HandleShare(sil, KIND_LIST);
}

void ReleaseImageList(intptr_t sil)
{
  HandleRelease(sil, KIND_LIST);
}

bool AddImageListItem(intptr_t handle, intptr_t img, int x, int y, const char *classID)
{
  Sil *sil = SilOf(handle);
  CvbImage *image = ImageOf(img);
  if (!sil || !image || Empty(classID))
    return false;
  intptr_t sample = CutSample(sil, image, x - sil->x, y - sil->y);
  if (sample)
    AppendSample(sil, classID, sample);
  return sample != 0;
}

bool DeleteImageListItem(intptr_t handle, const char *classID, int itemIndex)
{
  Sil *sil = SilOf(handle);
  SilClass *from = FindClass(sil, classID);
  if (!from || itemIndex < 0 || itemIndex >= from->count)
    return false;
  HandleRelease(TakeSample(sil, from, itemIndex), KIND_IMAGE);
  return true;
}

bool DeleteImageListClass(intptr_t handle, const char *classID)
{
  Sil *sil = SilOf(handle);
  SilClass *from = FindClass(sil, classID);
  if (!from)
    return false;
  while (DeleteImageListItem(handle, classID, 0))
    ;
  return true;
}

bool ChangeImageListItemClassID(intptr_t handle, const char *classID, int itemIndex, const char *newClassID)
{
  Sil *sil = SilOf(handle);
  SilClass *from = FindClass(sil, classID);
  if (!from || itemIndex < 0 || itemIndex >= from->count || Empty(newClassID))
    return false;
  AppendSample(sil, newClassID, TakeSample(sil, from, itemIndex));
  return true;
}

bool ChangeImageListClassID(intptr_t handle, const char *classID, const char *newClassID)
{
  Sil *sil = SilOf(handle);
  SilClass *from = FindClass(sil, classID);
  if (!from || Empty(newClassID))
    return false;
  if (!FindClass(sil, newClassID))
    SetText(&from->id, newClassID);
  else if (from != FindClass(sil, newClassID))
    while ((from = FindClass(sil, classID)))
      AppendSample(sil, newClassID, TakeSample(sil, from, 0));
  return true;
}

bool MergeImageLists(intptr_t handle1, intptr_t handle2)
{
  Sil *sil1 = SilOf(handle1), *sil2 = SilOf(handle2);
  if (!sil1 || !sil2 || sil1 == sil2 || sil1->width != sil2->width || sil1->height != sil2->height)
    return false;
  for (int c = 0; c < sil2->classCount; c++)
    for (int i = 0; i < sil2->classes[c].count; i++)
    {
      HandleShare(sil2->classes[c].samples[i], KIND_IMAGE);
      AppendSample(sil1, sil2->classes[c].id, sil2->classes[c].samples[i]);
    }
  HandleRelease(handle2, KIND_LIST);
  return true;
}

static unsigned int Random(void)
{
  static unsigned int state;
  if (!state)
    state = (unsigned int)time(NULL) | 1;
  state ^= state << 13;
  state ^= state >> 17;
  state ^= state << 5;
  return state;
}

int ImageListSplit(intptr_t handle, int maxSamples1, int maxSamples2, intptr_t *sil1, intptr_t *sil2)
{
  *sil1 = *sil2 = 0;
  Sil *sil = SilOf(handle);
  if (!sil)
    return -1;
  Sil *part1 = maxSamples1 ? NewSil(sil, sil1) : NULL, *part2 = maxSamples2 ? NewSil(sil, sil2) : NULL;
  int inFirst = 0;
  for (int c = 0; c < sil->classCount; c++)
  {
    SilClass *from = &sil->classes[c];
    intptr_t *order = malloc(from->count * sizeof(intptr_t));
    memcpy(order, from->samples, from->count * sizeof(intptr_t));
    for (int i = from->count - 1; i > 0; i--)
    {
      int j = (int)(Random() % (unsigned int)(i + 1));
      intptr_t swap = order[i];
      order[i] = order[j];
      order[j] = swap;
    }
    int first = maxSamples1 < 0 || maxSamples1 > from->count ? from->count : maxSamples1;
    int second = maxSamples2 < 0 || maxSamples2 > from->count - first ? from->count - first : maxSamples2;
    for (int i = 0; i < first + second; i++)
    {
      HandleShare(order[i], KIND_IMAGE);
      AppendSample(i < first ? part1 : part2, from->id, order[i]);
    }
    inFirst += first;
    free(order);
  }
  HandleRelease(handle, KIND_LIST);
  return inFirst;
}

void GetImageListDimensions(intptr_t handle, int *width, int *height, int *x, int *y, int *dimension)
{
  Sil *sil = SilOf(handle);
  *width = sil ? sil->width : 0;
  *height = sil ? sil->height : 0;
  *x = sil ? sil->x : 0;
  *y = sil ? sil->y : 0;
  *dimension = sil ? sil->dimension : 0;
}

void GetImageListDisplacements(intptr_t handle, int *maxDX, int *maxDY, int *maxDAlpha)
{
  Sil *sil = SilOf(handle);
  *maxDX = sil ? sil->dX : 0;
  *maxDY = sil ? sil->dY : 0;
  *maxDAlpha = sil ? sil->dAlpha : 0;
}

void GetImageListSymmetries(intptr_t handle, bool *id, bool *mirrorX, bool *mirrorY, bool *mirrorXY)
{
  Sil *sil = SilOf(handle);
  *id = sil && sil->symmetries[0];
  *mirrorX = sil && sil->symmetries[1];
  *mirrorY = sil && sil->symmetries[2];
  *mirrorXY = sil && sil->symmetries[3];
}

bool SetImageListSymmetries(intptr_t handle, bool id, bool mirrorX, bool mirrorY, bool mirrorXY)
{
  Sil *sil = SilOf(handle);
  if (sil)
    memcpy(sil->symmetries, (bool[4]){ id, mirrorX, mirrorY, mirrorXY }, sizeof(sil->symmetries));
  return sil != NULL;
}

int GetImageListNumSamples(intptr_t handle, const char *classID)
{
  SilClass *found = FindClass(SilOf(handle), classID);
  return found ? found->count : -1;
}

int GetImageListNumSamplesX(intptr_t handle, int classIndex)
{
  SilClass *found = ClassAt(SilOf(handle), classIndex);
  return found ? found->count : -1;
}

int GetImageListNumClasses(intptr_t handle)
{
  Sil *sil = SilOf(handle);
  return sil ? sil->classCount : -1;
}

static intptr_t ItemOf(SilClass *found, int index)
{
  return found && index >= 0 && index < found->count ? found->samples[index] : 0;
}

intptr_t GetImageListItem(intptr_t handle, const char *classID, int index)
{
  return ItemOf(FindClass(SilOf(handle), classID), index);
}

intptr_t GetImageListItemX(intptr_t handle, int classIndex, int index)
{
  return ItemOf(ClassAt(SilOf(handle), classIndex), index);
}

int ImageListClassIDToClassIndex(intptr_t handle, const char *classID)
{
  Sil *sil = SilOf(handle);
  SilClass *found = FindClass(sil, classID);
  return found ? (int)(found - sil->classes) + 1 : -1;
}

const char *ImageListClassIndexToClassID(intptr_t handle, int classIndex)
{
  SilClass *found = ClassAt(SilOf(handle), classIndex);
  return found ? found->id : NULL;
}

/* The plain settings, stored and read back. */
#define SETTING(Name, field)                          \
  void SetImageList##Name(intptr_t handle, int value) \
  {                                                   \
    Sil *sil = SilOf(handle);                         \
    if (sil)                                          \
      sil->field = value;                             \
  }                                                   \
  int GetImageList##Name(intptr_t handle)             \
  {                                                   \
    Sil *sil = SilOf(handle);                         \
    return sil ? sil->field : 0;                      \
  }
SETTING(SamplesPerImage, samplesPerImage)
SETTING(DAlpha, dAlpha)
SETTING(DX, dX)
SETTING(DY, dY)

const char *GetImageListName(intptr_t handle)
{
  Sil *sil = SilOf(handle);
  return sil ? sil->name : NULL;
}

void SetImageListName(intptr_t handle, const char *name)
{
  Sil *sil = SilOf(handle);
  if (sil)
    SetText(&sil->name, name);
}

const char *GetImageListExcludedClass(intptr_t handle)
{
  Sil *sil = SilOf(handle);
  return sil ? sil->excluded : NULL;
}

void SetImageListExcludedClass(intptr_t handle, const char *classID)
{
  Sil *sil = SilOf(handle);
  if (sil)
    SetText(&sil->excluded, classID);
}

void SetImageListEnumeration(intptr_t handle, int shiftX, int shiftY, int rotation)
{
  Sil *sil = SilOf(handle);
  if (sil)
  {
    sil->shiftX = shiftX;
    sil->shiftY = shiftY;
    sil->rotation = rotation;
  }
}

void GetImageListEnumeration(intptr_t handle, int *shiftX, int *shiftY, int *rotation)
{
  Sil *sil = SilOf(handle);
  *shiftX = sil ? sil->shiftX : 0;
  *shiftY = sil ? sil->shiftY : 0;
  *rotation = sil ? sil->rotation : 0;
}

void GetSILVersion(intptr_t handle, int *silVersion, int *currentVersion)
{
  Sil *sil = SilOf(handle);
  *silVersion = sil ? sil->version : 0;
  *currentVersion = SIL_VERSION;
}

typedef bool (*TOnImageEvent)(void *pPrivate, intptr_t img, const char *classID);

/* Calls onImage for the samples of one class, or of every class for no class ID; sampleIndex < 0
   means all samples of a class. */
static int Enumerate(intptr_t handle, const char *classID, int sampleIndex, TOnImageEvent onImage, void *pPrivate)
{
  Sil *sil = SilOf(handle);
  SilClass *only = FindClass(sil, classID);
  if (!sil || (!Empty(classID) && !only) || (only && sampleIndex >= only->count))
    return -1;
  int calls = 0;
  for (int c = 0; c < sil->classCount; c++)
  {
    SilClass *cls = &sil->classes[c];
    if (only && cls != only)
      continue;
    for (int i = sampleIndex < 0 ? 0 : sampleIndex; i < cls->count && (sampleIndex < 0 || i == sampleIndex); i++, calls++)
      if (!onImage(pPrivate, cls->samples[i], cls->id))
        return INT_MAX;
  }
  return calls;
}

int ImageListEnumerate(intptr_t handle, const char *classID, TOnImageEvent onImage, void *pPrivate)
{
  return Enumerate(handle, classID, -1, onImage, pPrivate);
}

int ImageListEnumerateSample(intptr_t handle, const char *classID, int sampleIndex, TOnImageEvent onImage, void *pPrivate)
{
  return sampleIndex < 0 ? -1 : Enumerate(handle, classID, sampleIndex, onImage, pPrivate);
}

bool SetImageListMask(intptr_t handle, intptr_t maskImage)
{
  Sil *sil = SilOf(handle);
  CvbImage *mask = ImageOf(maskImage);
  if (!sil || (maskImage && (!mask || mask->dimension != 1 || mask->width != sil->width || mask->height != sil->height)))
    return false;
  HandleShare(maskImage, KIND_IMAGE);
  HandleRelease(sil->mask, KIND_IMAGE);
  sil->mask = maskImage;
  return true;
}

intptr_t GetImageListMask(intptr_t handle)
{
  Sil *sil = SilOf(handle);
  if (!sil || !HandleShare(sil->mask, KIND_IMAGE))
    return 0;
  return sil->mask;
}

int GetImageListMaxSampleRect(intptr_t handle, intptr_t img, int *left, int *top, int *right, int *bottom)
{
  Sil *sil = SilOf(handle);
  CvbImage *image = ImageOf(img);
  *left = *top = *right = *bottom = 0;
  if (!sil || !image || image->width < sil->width || image->height < sil->height)
    return false;
  *left = sil->x;
  *top = sil->y;
  *right = image->width - sil->width + sil->x;
  *bottom = image->height - sil->height + sil->y;
  return true;
}

bool MantoColourTransform(intptr_t inImg, intptr_t *outImg)
{
  CvbImage *in = ImageOf(inImg), *out;
  *outImg = 0;
  if (!in || in->dimension != 3)
    return false;
  *outImg = NewImage(in->width, in->height, 1, &out);
  for (int y = 0; y < in->height; y++)
    for (int x = 0; x < in->width; x++)
      *ImagePixel(out, 0, x, y) = (unsigned char)((299 * *ImagePixel(in, 0, x, y) + 587 * *ImagePixel(in, 1, x, y) + 114 * *ImagePixel(in, 2, x, y)) / 1000);
  return true;
}

/* ---- files ---- */

static bool Write(FILE *file, const void *data, size_t size)
{
  return fwrite(data, 1, size, file) == size;
}

static bool Read(FILE *file, void *data, size_t size)
{
  return fread(data, 1, size, file) == size;
}

static bool WriteText(FILE *file, const char *text)
{
  int length = (int)strlen(text);
  return Write(file, &length, sizeof length) && Write(file, text, length);
}

/* A new string read from the file, or NULL. */
static char *ReadText(FILE *file)
{
  int length;
  if (!Read(file, &length, sizeof length) || length < 0 || length > 1 << 20)
    return NULL;
  char *text = calloc(length + 1, 1);
  if (!Read(file, text, length))
  {
    free(text);
    return NULL;
  }
  return text;
}

/* Opens a file for reading and checks its tag and version (1 to current). */
static FILE *OpenTagged(const char *filename, const char *tag, int current, int *version)
{
  FILE *file = filename ? fopen(filename, "rb") : NULL;
  char found[8];
  if (file && Read(file, found, sizeof found) && memcmp(found, tag, sizeof found) == 0 && Read(file, version, sizeof(int)) && *version >= 1 && *version <= current)
    return file;
  if (file)
    fclose(file);
  return NULL;
}

bool StoreImageList(const char *filename, intptr_t handle)
{
  Sil *sil = SilOf(handle);
  FILE *file = sil && filename ? fopen(filename, "wb") : NULL;
  if (!file)
    return false;
  CvbImage *mask = ImageOf(sil->mask);
  unsigned char symmetries[4] = { sil->symmetries[0], sil->symmetries[1], sil->symmetries[2], sil->symmetries[3] };
  int head[] = { SIL_VERSION, sil->width, sil->height, sil->x, sil->y, sil->dimension, sil->dAlpha, sil->dX, sil->dY, sil->samplesPerImage, sil->shiftX, sil->shiftY, sil->rotation, mask != NULL, sil->classCount };
  size_t size = (size_t)sil->width * sil->height;
  bool ok = Write(file, "MantoSIL", 8) && Write(file, head, sizeof head) && Write(file, symmetries, 4) && WriteText(file, sil->name) && WriteText(file, sil->excluded) && (!mask || Write(file, mask->pixels, size));
  for (int c = 0; ok && c < sil->classCount; c++)
  {
    ok = WriteText(file, sil->classes[c].id) && Write(file, &sil->classes[c].count, sizeof(int));
    for (int i = 0; ok && i < sil->classes[c].count; i++)
      ok = Write(file, ImageOf(sil->classes[c].samples[i])->pixels, size);
  }
  return fclose(file) == 0 && ok;
}

/* A new 1-plane width x height image read from the file, or 0. */
static intptr_t ReadPlane(FILE *file, int width, int height)
{
  CvbImage *image;
  intptr_t handle = NewImage(width, height, 1, &image);
  if (!Read(file, image->pixels, (size_t)width * height))
  {
    HandleRelease(handle, KIND_IMAGE);
    return 0;
  }
  return handle;
}

bool LoadImageList(const char *filename, intptr_t *handle)
{
  int head[15];
  unsigned char symmetries[4];
  *handle = 0;
  FILE *file = OpenTagged(filename, "MantoSIL", SIL_VERSION, &head[0]);
  if (!file)
    return false;
  bool ok = Read(file, head + 1, sizeof head - sizeof(int)) && Read(file, symmetries, 4) && CreateImageList(head[1], head[2], head[3], head[4], head[5], head[6], head[7], head[8], handle);
  Sil *sil = SilOf(*handle);
  if (ok)
  {
    sil->version = head[0];
    sil->samplesPerImage = head[9];
    SetImageListEnumeration(*handle, head[10], head[11], head[12]);
    SetImageListSymmetries(*handle, symmetries[0], symmetries[1], symmetries[2], symmetries[3]);
    free(sil->name);
    free(sil->excluded);
    sil->excluded = NULL;
    ok = (sil->name = ReadText(file)) && (sil->excluded = ReadText(file)) && (!head[13] || (sil->mask = ReadPlane(file, sil->width, sil->height)));
    if (!sil->excluded)
      sil->excluded = Copy(NULL);
  }
  for (int c = 0; ok && c < head[14]; c++)
  {
    int count = 0;
    char *id = ReadText(file);
    ok = !Empty(id) && Read(file, &count, sizeof count) && count >= 1;
    for (int i = 0; ok && i < count; i++)
    {
      intptr_t sample = ReadPlane(file, sil->width, sil->height);
      if ((ok = sample != 0))
        AppendSample(sil, id, sample);
    }
    free(id);
  }
  fclose(file);
  if (!ok)
  {
    HandleRelease(*handle, KIND_LIST);
    *handle = 0;
  }
  return ok;
}
