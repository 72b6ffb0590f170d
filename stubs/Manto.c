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

/* A new empty list, made in memory, with the settings of another. */
static Sil *NewSil(const Sil *settings, intptr_t *handle)
{
  Sil *sil = malloc(sizeof(Sil));
  *sil = *settings;
  sil->name = Copy(settings->name);
  sil->excluded = Copy(settings->excluded);
  sil->version = SIL_VERSION;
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

/* Appends the samples of one list to another by class ID, sharing them. */
static void CopySamples(Sil *to, Sil *from)
{
  for (int c = 0; c < from->classCount; c++)
    for (int i = 0; i < from->classes[c].count; i++)
    {
      HandleShare(from->classes[c].samples[i], KIND_IMAGE);
      AppendSample(to, from->classes[c].id, from->classes[c].samples[i]);
    }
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
  CopySamples(sil1, sil2);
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

/* ---- classifiers ---- */

enum { LFPLearning, LFPSearchAll, LFPUpdating, LFPFinished, LFPInterrupted };

typedef struct
{
  double fractionDone;
  int state;
  int reserved[9];
} TMantoNotifyRec;

typedef bool (*TMantoNotify)(void *pPrivate, TMantoNotifyRec notifyRec);

typedef struct
{
  int trialNr, state, nFalsePos;
  intptr_t searchResults;
  int reserved[9];
} TLrnFPNotifyRec;

typedef bool (*TLrnFPNotify)(void *pPrivate, TLrnFPNotifyRec notifyRec);

typedef struct
{
  int CLS, X, Y, ID;
  float Conf;
} TSResult;

typedef struct
{
  int width, height, x, y, dimension, classCount, boundary;
  char **ids;
  double *templates;   /* classCount x width x height: the mean of each class's samples */
  unsigned char *mask; /* width x height, or NULL */
  char *excluded, *controlWord, *comment;
  double learnResult;
  double *centred, *norms; /* the templates less their mean over the unmasked pixels, and their norms */
  TMantoNotify searchNotify;
  TMantoNotifyRec searchRecord;
} Mcf;

static Mcf *McfOf(intptr_t handle)
{
  return HandleGet(handle, KIND_CLASSIFIER);
}

static void DestroyMcf(void *object)
{
  Mcf *mcf = object;
  for (int c = 0; c < mcf->classCount; c++)
    free(mcf->ids[c]);
  free(mcf->ids);
  free(mcf->templates);
  free(mcf->mask);
  free(mcf->excluded);
  free(mcf->controlWord);
  free(mcf->comment);
  free(mcf->centred);
  free(mcf->norms);
  free(mcf);
}

static int Size(Mcf *mcf)
{
  return mcf->width * mcf->height;
}

static bool Unmasked(Mcf *mcf, int i)
{
  return !mcf->mask || mcf->mask[i];
}

/* Computes the centred templates and their norms. */
static void Prepare(Mcf *mcf)
{
  int size = Size(mcf);
  mcf->centred = calloc((size_t)mcf->classCount * size, sizeof(double));
  mcf->norms = calloc(mcf->classCount, sizeof(double));
  for (int c = 0; c < mcf->classCount; c++)
  {
    double *template = mcf->templates + (size_t)c * size, *centred = mcf->centred + (size_t)c * size, sum = 0;
    int n = 0;
    for (int i = 0; i < size; i++)
      if (Unmasked(mcf, i))
      {
        sum += template[i];
        n++;
      }
    for (int i = 0; i < size; i++)
      if (Unmasked(mcf, i))
      {
        centred[i] = template[i] - sum / n;
        mcf->norms[c] += centred[i] * centred[i];
      }
    mcf->norms[c] = sqrt(mcf->norms[c]);
  }
}

/* The class (0-based) whose template correlates best with the patch, and its confidence. */
static int Classify(Mcf *mcf, const double *patch, double *confidence)
{
  int size = Size(mcf), n = 0, best = 0;
  double sum = 0, squares = 0;
  for (int i = 0; i < size; i++)
    if (Unmasked(mcf, i))
    {
      sum += patch[i];
      squares += patch[i] * patch[i];
      n++;
    }
  double spread = n ? sqrt(fmax(0, squares - sum * sum / n)) : 0;
  *confidence = -1;
  for (int c = 0; c < mcf->classCount; c++)
  {
    double dot = 0, *centred = mcf->centred + (size_t)c * size;
    for (int i = 0; i < size; i++)
      dot += patch[i] * centred[i];
    double value = spread > 1e-9 && mcf->norms[c] > 1e-9 ? fmax(0, dot / spread / mcf->norms[c]) : 0;
    if (value > *confidence)
    {
      *confidence = value;
      best = c;
    }
  }
  return best;
}

static int ClassIndexOf(Mcf *mcf, const char *classID)
{
  for (int c = 0; mcf && classID && c < mcf->classCount; c++)
    if (strcmp(mcf->ids[c], classID) == 0)
      return c + 1;
  return -1;
}

static void SamplePatch(intptr_t sample, double *patch, int size)
{
  unsigned char *pixels = ImageOf(sample)->pixels;
  for (int i = 0; i < size; i++)
    patch[i] = pixels[i];
}

/* The share of the list's samples that the classifier puts into their own class, in percent;
   a class the classifier lacks counts as an error. */
static double HitRate(Mcf *mcf, Sil *sil)
{
  int hits = 0, total = 0;
  double *patch = malloc(Size(mcf) * sizeof(double)), confidence;
  for (int c = 0; c < sil->classCount; c++)
    for (int i = 0; i < sil->classes[c].count; i++, total++)
    {
      SamplePatch(sil->classes[c].samples[i], patch, Size(mcf));
      hits += strcmp(mcf->ids[Classify(mcf, patch, &confidence)], sil->classes[c].id) == 0;
    }
  free(patch);
  return total ? 100.0 * hits / total : 0;
}

/* Learns one template per class, reporting each class done to notify; 0 when cancelled. */
static intptr_t Learn(Sil *sil, const char *controlWord, int boundary, TMantoNotify notify, void *pPrivate, TMantoNotifyRec *record)
{
  if (!sil || !sil->classCount || !controlWord)
    return 0;
  Mcf *mcf = calloc(1, sizeof(Mcf));
  *mcf = (Mcf){ sil->width, sil->height, sil->x, sil->y, sil->dimension, sil->classCount, boundary };
  intptr_t handle = HandleAdd(KIND_CLASSIFIER, mcf, DestroyMcf);
  int size = Size(mcf);
  mcf->ids = calloc(sil->classCount, sizeof(char *));
  mcf->templates = calloc((size_t)sil->classCount * size, sizeof(double));
  CvbImage *mask = ImageOf(sil->mask);
  if (mask)
    mcf->mask = memcpy(malloc(size), mask->pixels, size);
  mcf->excluded = Copy(sil->excluded);
  mcf->controlWord = Copy(controlWord);
  mcf->comment = Copy(NULL);
  for (int c = 0; c < sil->classCount; c++)
  {
    SilClass *cls = &sil->classes[c];
    double *template = mcf->templates + (size_t)c * size;
    mcf->ids[c] = Copy(cls->id);
    for (int i = 0; i < cls->count; i++)
    {
      unsigned char *pixels = ImageOf(cls->samples[i])->pixels;
      for (int p = 0; p < size; p++)
        template[p] += pixels[p] / (double)cls->count;
    }
    record->fractionDone = (c + 1.0) / sil->classCount;
    record->state = LFPLearning;
    if (notify && !notify(pPrivate, *record))
    {
      HandleRelease(handle, KIND_CLASSIFIER);
      return 0;
    }
  }
  Prepare(mcf);
  mcf->learnResult = HitRate(mcf, sil);
  return handle;
}

bool CreateMCFromImageList(intptr_t sil, const char *controlWord, TMantoNotify fNotify, void *pPrivate, int boundary, intptr_t *mcf)
{
  TMantoNotifyRec record = { 0 };
  *mcf = Learn(SilOf(sil), controlWord, boundary, fNotify, pPrivate, &record);
  return *mcf != 0;
}

void ShareMC(intptr_t mcf)
{
  HandleShare(mcf, KIND_CLASSIFIER);
}

void ReleaseMC(intptr_t mcf)
{
  HandleRelease(mcf, KIND_CLASSIFIER);
}

int MCClassIDToClassIndex(intptr_t mcf, const char *classID)
{
  return ClassIndexOf(McfOf(mcf), classID);
}

const char *MCClassIndexToClassID(intptr_t handle, int classIndex)
{
  Mcf *mcf = McfOf(handle);
  return mcf && classIndex >= 1 && classIndex <= mcf->classCount ? mcf->ids[classIndex - 1] : NULL;
}

bool MCTestCLFWithImageList(intptr_t handle, intptr_t testList, bool vote, double *errorRate)
{
  Mcf *mcf = McfOf(handle);
  Sil *sil = SilOf(testList);
  *errorRate = 0;
  if (!mcf || !sil || !sil->classCount || sil->width != mcf->width || sil->height != mcf->height)
    return false;
  *errorRate = 100 - HitRate(mcf, sil);
  return true;
}

void GetMCDimensions(intptr_t handle, int *width, int *height, int *x, int *y, int *dimension)
{
  Mcf *mcf = McfOf(handle);
  *width = mcf ? mcf->width : 0;
  *height = mcf ? mcf->height : 0;
  *x = mcf ? mcf->x : 0;
  *y = mcf ? mcf->y : 0;
  *dimension = mcf ? mcf->dimension : 0;
}

int GetMCNumClasses(intptr_t handle)
{
  Mcf *mcf = McfOf(handle);
  return mcf ? mcf->classCount : -1;
}

const char *GetMCControlword(intptr_t handle)
{
  Mcf *mcf = McfOf(handle);
  return mcf ? mcf->controlWord : NULL;
}

void SetMCComment(intptr_t handle, const char *comment)
{
  Mcf *mcf = McfOf(handle);
  if (mcf)
    SetText(&mcf->comment, comment);
}

const char *GetMCComment(intptr_t handle)
{
  Mcf *mcf = McfOf(handle);
  return mcf ? mcf->comment : NULL;
}

double GetMCLearnResult(intptr_t handle)
{
  Mcf *mcf = McfOf(handle);
  return mcf ? mcf->learnResult : 0;
}

void SetMCExcludedClass(intptr_t handle, const char *classID)
{
  Mcf *mcf = McfOf(handle);
  if (mcf)
    SetText(&mcf->excluded, classID);
}

const char *GetMCExcludedClass(intptr_t handle)
{
  Mcf *mcf = McfOf(handle);
  return mcf ? mcf->excluded : NULL;
}

int GetMCBoundaryType(intptr_t handle)
{
  Mcf *mcf = McfOf(handle);
  return mcf ? mcf->boundary : -1;
}

void SetMCSearchCallback(intptr_t handle, TMantoNotifyRec *notifyData, TMantoNotify fNotify)
{
  Mcf *mcf = McfOf(handle);
  if (mcf)
  {
    mcf->searchRecord = *notifyData;
    mcf->searchNotify = fNotify;
  }
}

bool StoreMC(const char *filename, intptr_t handle)
{
  Mcf *mcf = McfOf(handle);
  FILE *file = mcf && filename ? fopen(filename, "wb") : NULL;
  if (!file)
    return false;
  int head[] = { MC_VERSION, mcf->width, mcf->height, mcf->x, mcf->y, mcf->dimension, mcf->classCount, mcf->boundary, mcf->mask != NULL };
  bool ok = Write(file, "MantoMCF", 8) && Write(file, head, sizeof head) && Write(file, &mcf->learnResult, sizeof(double)) && WriteText(file, mcf->excluded) && WriteText(file, mcf->controlWord) && WriteText(file, mcf->comment) && (!mcf->mask || Write(file, mcf->mask, Size(mcf)));
  for (int c = 0; ok && c < mcf->classCount; c++)
    ok = WriteText(file, mcf->ids[c]) && Write(file, mcf->templates + (size_t)c * Size(mcf), Size(mcf) * sizeof(double));
  return fclose(file) == 0 && ok;
}

bool LoadMC(const char *filename, intptr_t *handle)
{
  int head[9];
  *handle = 0;
  FILE *file = OpenTagged(filename, "MantoMCF", MC_VERSION, &head[0]);
  if (!file)
    return false;
  bool ok = Read(file, head + 1, sizeof head - sizeof(int)) && head[1] >= 1 && head[2] >= 1 && head[6] >= 1 && (size_t)head[1] * head[2] * head[6] <= 1 << 26;
  Mcf *mcf = calloc(1, sizeof(Mcf));
  *mcf = (Mcf){ head[1], head[2], head[3], head[4], head[5], 0, head[7] };
  *handle = HandleAdd(KIND_CLASSIFIER, mcf, DestroyMcf);
  if (ok)
  {
    mcf->ids = calloc(head[6], sizeof(char *));
    mcf->templates = malloc((size_t)head[6] * Size(mcf) * sizeof(double));
    ok = Read(file, &mcf->learnResult, sizeof(double)) && (mcf->excluded = ReadText(file)) && (mcf->controlWord = ReadText(file)) && (mcf->comment = ReadText(file)) && (!head[8] || Read(file, mcf->mask = malloc(Size(mcf)), Size(mcf)));
  }
  for (; ok && mcf->classCount < head[6]; mcf->classCount++)
    ok = (mcf->ids[mcf->classCount] = ReadText(file)) && Read(file, mcf->templates + (size_t)mcf->classCount * Size(mcf), Size(mcf) * sizeof(double));
  fclose(file);
  if (ok)
    Prepare(mcf);
  else
  {
    HandleRelease(*handle, KIND_CLASSIFIER);
    *handle = 0;
  }
  return ok;
}

/* ---- searches ---- */

/* The best class (0-based, -1 for none: the excluded class won) and its confidence at every
   candidate position, row after row, of a region. */
typedef struct
{
  int left, top, columns, rows;
  int *classes;
  double *confidences;
} Map;

static void FreeMap(Map *map)
{
  free(map->classes);
  free(map->confidences);
}

/* Fills the map of a region; 1 when done, 0 when the region has no candidate position, -1 when
   notify cancelled. */
static int Scan(Mcf *mcf, CvbImage *image, int left, int top, int right, int bottom, TMantoNotify notify, TMantoNotifyRec *record, Map *map)
{
  int fromX = left > mcf->x ? left : mcf->x, toX = image->width - mcf->width + mcf->x;
  int fromY = top > mcf->y ? top : mcf->y, toY = image->height - mcf->height + mcf->y;
  *map = (Map){ fromX, fromY, (right < toX ? right : toX) - fromX + 1, (bottom < toY ? bottom : toY) - fromY + 1 };
  if (map->columns < 1 || map->rows < 1)
    return 0;
  map->classes = malloc((size_t)map->columns * map->rows * sizeof(int));
  map->confidences = malloc((size_t)map->columns * map->rows * sizeof(double));
  double *patch = malloc(Size(mcf) * sizeof(double)), *gray = malloc((size_t)image->width * image->height * sizeof(double));
  for (int y = 0; y < image->height; y++)
    for (int x = 0; x < image->width; x++)
      gray[y * image->width + x] = ImageGray(image, x, y);
  int excluded = ClassIndexOf(mcf, mcf->excluded) - 1;
  bool going = true;
  for (int row = 0; going && row < map->rows; row++)
  {
    for (int column = 0; column < map->columns; column++)
    {
      int at = row * map->columns + column, sampleLeft = fromX + column - mcf->x, sampleTop = fromY + row - mcf->y;
      for (int y = 0; y < mcf->height; y++)
        for (int x = 0; x < mcf->width; x++)
          patch[y * mcf->width + x] = gray[(sampleTop + y) * image->width + sampleLeft + x];
      map->classes[at] = Classify(mcf, patch, &map->confidences[at]);
      if (map->classes[at] == excluded)
        map->classes[at] = -1;
    }
    record->fractionDone = (row + 1.0) / map->rows;
    record->state = LFPSearchAll;
    going = !notify || notify(NULL, *record);
  }
  free(patch);
  free(gray);
  if (!going)
    FreeMap(map);
  return going ? 1 : -1;
}

/* Scans with the classifier's own search callback. */
static int ScanWithCallback(Mcf *mcf, CvbImage *image, int left, int top, int right, int bottom, Map *map)
{
  if (!mcf || !image)
    return 0;
  return Scan(mcf, image, left, top, right, bottom, mcf->searchNotify, &mcf->searchRecord, map);
}

bool MCSearch(intptr_t handle, intptr_t img, int left, int top, int right, int bottom, bool vote, bool dotSensitivity, bool createResultImage, double *xPos, double *yPos, double *quality, char *classID, intptr_t *resultImage)
{
  Mcf *mcf = McfOf(handle);
  CvbImage *image = ImageOf(img), *result;
  Map map;
  int best = -1;
  *xPos = *yPos = *quality = 0;
  *classID = 0;
  *resultImage = 0;
  if (ScanWithCallback(mcf, image, left, top, right, bottom, &map) != 1)
    return false;
  for (int at = 0; at < map.columns * map.rows; at++)
    if (map.classes[at] >= 0 && (best < 0 || map.confidences[at] > map.confidences[best]))
      best = at;
  if (best >= 0)
  {
    int x = map.left + best % map.columns, y = map.top + best / map.columns, cls = map.classes[best];
    *xPos = x;
    *yPos = y;
    *quality = map.confidences[best];
    snprintf(classID, 256, "%s", mcf->ids[cls]);
    if (createResultImage)
    {
      *resultImage = NewImage(image->width, image->height, 1, &result);
      for (int py = 0; py < image->height; py++)
        for (int px = 0; px < image->width; px++)
          *ImagePixel(result, 0, px, py) = (unsigned char)ImageGray(image, px, py);
      for (int ty = 0; ty < mcf->height; ty++)
        for (int tx = 0; tx < mcf->width; tx++)
          *ImagePixel(result, 0, x - mcf->x + tx, y - mcf->y + ty) = (unsigned char)lround(mcf->templates[(size_t)cls * Size(mcf) + ty * mcf->width + tx]);
    }
  }
  FreeMap(&map);
  return best >= 0;
}

/* ---- result sets ---- */

/* The visible results come first, the retracted ones after them. */
typedef struct
{
  int count, retracted;
  TSResult *items;
} Results;

static Results *ResultsOf(intptr_t handle)
{
  return HandleGet(handle, KIND_RESULTS);
}

static void DestroyResults(void *object)
{
  free(((Results *)object)->items);
  free(object);
}

/* Orders by falling confidence, or by rising X * weights[0] + Y * weights[1]; then by position. */
static int Compare(const void *first, const void *second, void *weights)
{
  const TSResult *a = first, *b = second;
  const double *w = weights;
  double key = w ? (a->X * w[0] + a->Y * w[1]) - (b->X * w[0] + b->Y * w[1]) : (double)b->Conf - a->Conf;
  if (key != 0)
    return key < 0 ? -1 : 1;
  return a->Y != b->Y ? a->Y - b->Y : a->X - b->X;
}

/* Keeps, in the given order, each result that lies no closer than sqrt(squared) to a kept one,
   at most maxCount; returns how many are kept. */
static int Thin(TSResult *items, int count, double squared, int maxCount)
{
  int kept = 0;
  for (int i = 0; i < count && kept < maxCount; i++)
  {
    bool far = true;
    for (int k = 0; far && k < kept; k++)
    {
      double dx = items[i].X - items[k].X, dy = items[i].Y - items[k].Y;
      far = dx * dx + dy * dy >= squared;
    }
    if (far)
      items[kept++] = items[i];
  }
  return kept;
}

/* Sorts the matches by confidence and thins them into a new result set; 0 when none is left. */
static intptr_t NewResults(TSResult *items, int count, double squared, int maxCount)
{
  qsort_r(items, count, sizeof(TSResult), Compare, NULL);
  count = Thin(items, count, squared, maxCount);
  if (count <= 0)
  {
    free(items);
    return 0;
  }
  Results *results = malloc(sizeof(Results));
  *results = (Results){ count, 0, items };
  return HandleAdd(KIND_RESULTS, results, DestroyResults);
}

/* The matches of a map that reach the threshold. */
static intptr_t SearchMap(Map *map, double threshold, int searchID, int granularity, int maxCount)
{
  TSResult *items = malloc((size_t)map->columns * map->rows * sizeof(TSResult));
  int count = 0;
  for (int at = 0; at < map->columns * map->rows; at++)
    if (map->classes[at] >= 0 && map->confidences[at] >= threshold)
      items[count++] = (TSResult){ map->classes[at] + 1, map->left + at % map->columns, map->top + at / map->columns, searchID, (float)map->confidences[at] };
  return NewResults(items, count, (double)granularity * granularity, maxCount);
}

bool MCSearchAllEx(intptr_t handle, intptr_t img, int left, int top, int right, int bottom, bool vote, bool dotSensitivity, int maxCount, double threshold, int searchID, int granularity, intptr_t *results)
{
  Map map;
  *results = 0;
  if (ScanWithCallback(McfOf(handle), ImageOf(img), left, top, right, bottom, &map) != 1)
    return false;
  *results = SearchMap(&map, threshold, searchID, granularity, maxCount);
  FreeMap(&map);
  return *results != 0;
}

bool MCSearchAll(intptr_t handle, intptr_t img, int left, int top, int right, int bottom, bool vote, bool dotSensitivity, int maxCount, double threshold, int searchID, intptr_t *results)
{
  Mcf *mcf = McfOf(handle);
  int granularity = mcf ? (mcf->width < mcf->height ? mcf->width : mcf->height) / 2 : 0;
  return MCSearchAllEx(handle, img, left, top, right, bottom, vote, dotSensitivity, maxCount, threshold, searchID, granularity, results);
}

int MCReadToken(intptr_t handle, intptr_t img, int left, int top, int right, int bottom, bool vote, bool pointSensity, int maxCount, double threshold, int searchID, int xAdvance, int yAdvance, int radius, intptr_t *results)
{
  Map map;
  *results = 0;
  if (xAdvance < 1 || yAdvance < 1 || ScanWithCallback(McfOf(handle), ImageOf(img), left, top, right, bottom, &map) != 1)
    return false;
  /* cells of xAdvance x yAdvance positions from the region's top left, each with its best match */
  int cellColumns = (map.left - left + map.columns - 1) / xAdvance + 1, cellRows = (map.top - top + map.rows - 1) / yAdvance + 1;
  int *best = malloc((size_t)cellColumns * cellRows * sizeof(int)), count = 0;
  for (int cell = 0; cell < cellColumns * cellRows; cell++)
    best[cell] = -1;
  for (int at = 0; at < map.columns * map.rows; at++)
  {
    int cell = (map.top + at / map.columns - top) / yAdvance * cellColumns + (map.left + at % map.columns - left) / xAdvance;
    if (map.classes[at] >= 0 && (best[cell] < 0 || map.confidences[at] > map.confidences[best[cell]]))
      best[cell] = at;
  }
  TSResult *items = malloc((size_t)cellColumns * cellRows * sizeof(TSResult));
  for (int cell = 0; cell < cellColumns * cellRows; cell++)
  {
    int at = best[cell];
    if (at >= 0 && map.confidences[at] >= threshold)
      items[count++] = (TSResult){ map.classes[at] + 1, map.left + at % map.columns, map.top + at / map.columns, searchID, (float)map.confidences[at] };
  }
  free(best);
  FreeMap(&map);
  *results = NewResults(items, count, (double)radius * radius, maxCount);
  return *results != 0;
}

bool MCReleaseResults(intptr_t results)
{
  return HandleRelease(results, KIND_RESULTS);
}

int MCSearchResultsCount(intptr_t handle)
{
  Results *results = ResultsOf(handle);
  return results ? results->count : -1;
}

TSResult *MCSearchResult(intptr_t handle, int index)
{
  Results *results = ResultsOf(handle);
  return results && index >= 0 && index < results->count ? &results->items[index] : NULL;
}

int MCSearchResultRef(intptr_t handle, int index, TSResult *result)
{
  TSResult *found = MCSearchResult(handle, index);
  *result = found ? *found : (TSResult){ 0 };
  return found != NULL;
}

bool MCRetractSearchResult(intptr_t handle, int index)
{
  Results *results = ResultsOf(handle);
  TSResult *found = MCSearchResult(handle, index);
  if (!found)
    return false;
  TSResult retracted = *found;
  memmove(found, found + 1, (results->count - index - 1) * sizeof(TSResult));
  results->items[--results->count] = retracted;
  results->retracted++;
  return true;
}

bool MCSortResultsByConfidence(intptr_t handle)
{
  Results *results = ResultsOf(handle);
  if (!results)
    return false;
  results->count += results->retracted;
  results->retracted = 0;
  qsort_r(results->items, results->count, sizeof(TSResult), Compare, NULL);
  return true;
}

bool MCSortResultsByPosition(intptr_t handle, double x, double y)
{
  Results *results = ResultsOf(handle);
  double weights[2] = { x, y };
  if (results)
    qsort_r(results->items, results->count, sizeof(TSResult), Compare, weights);
  return results != NULL;
}

int MCTruncateResults(intptr_t handle, int n)
{
  Results *results = ResultsOf(handle);
  if (!results || n < 0)
    return false;
  results->count = n < results->count ? n : results->count;
  results->retracted = 0;
  return true;
}

int MCAppendResults(intptr_t *handle1, intptr_t handle2)
{
  Results *first = ResultsOf(*handle1), *second = ResultsOf(handle2);
  if ((*handle1 && !first) || !second || first == second)
    return false;
  int count = (first ? first->count : 0) + second->count;
  Results *joined = malloc(sizeof(Results));
  *joined = (Results){ count, 0, malloc((count ? count : 1) * sizeof(TSResult)) };
  if (first)
    memcpy(joined->items, first->items, first->count * sizeof(TSResult));
  memcpy(joined->items + count - second->count, second->items, second->count * sizeof(TSResult));
  HandleRelease(*handle1, KIND_RESULTS);
  HandleRelease(handle2, KIND_RESULTS);
  *handle1 = HandleAdd(KIND_RESULTS, joined, DestroyResults);
  return true;
}

bool MCSeparateResults(intptr_t handle, int separation)
{
  Results *results = ResultsOf(handle);
  if (!MCSortResultsByConfidence(handle))
    return false;
  results->count = Thin(results->items, results->count, (double)separation * separation + 1, INT_MAX);
  return true;
}

/* ---- counter examples ---- */

int MCFindCounterExamples(intptr_t handle, intptr_t img, int left, int top, int right, int bottom, int nCEPT, const char *controlWord, int boundary, TMantoNotify fNotifyLearn, TMantoNotifyRec *notifyDataLearn, TLrnFPNotify notifyTrial, TLrnFPNotifyRec *notifyDataTrial, TMantoNotify fNotifySearch, TMantoNotifyRec *notifySearchData, double searchThreshold, int searchGranularity, bool searchVote, bool searchPointSense, int searchSeparation, intptr_t *mcf)
{
  Sil *sil = SilOf(handle);
  CvbImage *image = ImageOf(img);
  intptr_t copyHandle, learned = 0;
  *mcf = 0;
  if (!sil || !image || !sil->classCount || !controlWord)
    return false;
  /* the samples go into a copy, which the false positives join under the excluded class */
  Sil *copy = NewSil(sil, &copyHandle);
  if (Empty(copy->excluded))
    SetText(&copy->excluded, "*");
  CopySamples(copy, sil);
  bool going = true, finished = false;
  for (int trial = 0; going && !finished && trial < nCEPT; trial++)
  {
    HandleRelease(learned, KIND_CLASSIFIER);
    learned = Learn(copy, controlWord, boundary, fNotifyLearn, NULL, notifyDataLearn);
    Map map;
    int scanned = learned ? Scan(McfOf(learned), image, left, top, right, bottom, fNotifySearch, notifySearchData, &map) : -1;
    intptr_t found = 0;
    if ((going = scanned >= 0) && scanned)
    {
      found = SearchMap(&map, searchThreshold, 0, searchGranularity, INT_MAX);
      FreeMap(&map);
      if (found && searchSeparation)
        MCSeparateResults(found, searchSeparation);
    }
    Results *results = ResultsOf(found);
    int falsePositives = results ? results->count : 0;
    finished = !falsePositives || trial == nCEPT - 1;
    if (going)
    {
      notifyDataTrial->trialNr = trial;
      notifyDataTrial->state = finished ? LFPFinished : LFPUpdating;
      notifyDataTrial->nFalsePos = falsePositives;
      notifyDataTrial->searchResults = found;
      going = !notifyTrial || notifyTrial(NULL, *notifyDataTrial);
    }
    for (int i = 0; going && !finished && i < falsePositives; i++)
      AppendSample(copy, copy->excluded, CutSample(copy, image, results->items[i].X - copy->x, results->items[i].Y - copy->y));
    MCReleaseResults(found);
    notifyDataTrial->searchResults = 0;
  }
  HandleRelease(copyHandle, KIND_LIST);
  if (!going)
  {
    notifyDataTrial->state = LFPInterrupted;
    HandleRelease(learned, KIND_CLASSIFIER);
    learned = 0;
  }
  *mcf = learned;
  return learned != 0;
}
