/* Stand-in for the native image library behind Cvb.Image and Cvb.SharedImg (see CvbImage.h). */
#include <pthread.h>
#include <stdlib.h>
#include "CvbImage.h"

typedef struct
{
  int kind, references;
  void *object;
  void (*destroy)(void *);
} Entry;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Entry *entries;
static intptr_t count, capacity;

intptr_t HandleAdd(int kind, void *object, void (*destroy)(void *))
{
  pthread_mutex_lock(&lock);
  if (count == capacity)
  {
    capacity = capacity ? 2 * capacity : 64;
    entries = realloc(entries, capacity * sizeof(Entry));
  }
  entries[count] = (Entry){ kind, 1, object, destroy };
  intptr_t handle = ++count;
  pthread_mutex_unlock(&lock);
  return handle;
}

static Entry *Find(intptr_t handle, int kind)
{
  return handle >= 1 && handle <= count && entries[handle - 1].kind == kind ? &entries[handle - 1] : NULL;
}

void *HandleGet(intptr_t handle, int kind)
{
  pthread_mutex_lock(&lock);
  Entry *entry = Find(handle, kind);
  void *object = entry ? entry->object : NULL;
  pthread_mutex_unlock(&lock);
  return object;
}

bool HandleShare(intptr_t handle, int kind)
{
  pthread_mutex_lock(&lock);
  Entry *entry = Find(handle, kind);
  if (entry)
    entry->references++;
  pthread_mutex_unlock(&lock);
  return entry != NULL;
}

bool HandleRelease(intptr_t handle, int kind)
{
  void *object = NULL;
  void (*destroy)(void *) = NULL;
  pthread_mutex_lock(&lock);
  Entry *entry = Find(handle, kind);
  if (entry && --entry->references == 0)
  {
    object = entry->object;
    destroy = entry->destroy;
    entry->kind = 0;
  }
  pthread_mutex_unlock(&lock);
  if (destroy)
    destroy(object);
  return entry != NULL;
}

static void DestroyImage(void *object)
{
  free(((CvbImage *)object)->pixels);
  free(object);
}

CvbImage *ImageOf(intptr_t handle)
{
  return HandleGet(handle, KIND_IMAGE);
}

intptr_t NewImage(int width, int height, int dimension, CvbImage **image)
{
  if (width < 1 || height < 1 || dimension < 1)
    return 0;
  CvbImage *created = malloc(sizeof(CvbImage));
  *created = (CvbImage){ width, height, dimension, calloc((size_t)width * height * dimension, 1) };
  if (image)
    *image = created;
  return HandleAdd(KIND_IMAGE, created, DestroyImage);
}

unsigned char *ImagePixel(CvbImage *image, int plane, int x, int y)
{
  if (!image || plane < 0 || plane >= image->dimension || x < 0 || y < 0 || x >= image->width || y >= image->height)
    return NULL;
  return image->pixels + ((size_t)plane * image->height + y) * image->width + x;
}

int ImageGray(CvbImage *image, int x, int y)
{
  int sum = 0;
  for (int plane = 0; plane < image->dimension; plane++)
    sum += *ImagePixel(image, plane, x, y);
  return (sum + image->dimension / 2) / image->dimension;
}

bool CreateImage(int width, int height, int dimension, intptr_t *image)
{
  *image = NewImage(width, height, dimension, NULL);
  return *image != 0;
}

int ImageWidth(intptr_t handle)
{
  CvbImage *image = ImageOf(handle);
  return image ? image->width : 0;
}

int ImageHeight(intptr_t handle)
{
  CvbImage *image = ImageOf(handle);
  return image ? image->height : 0;
}

int ImageDimension(intptr_t handle)
{
  CvbImage *image = ImageOf(handle);
  return image ? image->dimension : 0;
}

int GetPixel(intptr_t handle, int plane, int x, int y)
{
  unsigned char *pixel = ImagePixel(ImageOf(handle), plane, x, y);
  return pixel ? *pixel : -1;
}

bool SetPixel(intptr_t handle, int plane, int x, int y, int value)
{
  unsigned char *pixel = ImagePixel(ImageOf(handle), plane, x, y);
  if (pixel)
    *pixel = (unsigned char)value;
  return pixel != NULL;
}

void ShareImage(intptr_t handle)
{
  HandleShare(handle, KIND_IMAGE);
}

void ReleaseImage(intptr_t handle)
{
  HandleRelease(handle, KIND_IMAGE);
}
