/* Stand-in for the native image library behind Cvb.Image and Cvb.SharedImg: images of 8-bit
   planes, and the one handle table that the Manto stand-ins keep their objects in too. */
#ifndef CVB_IMAGE_H
#define CVB_IMAGE_H

#include <stdbool.h>
#include <stdint.h>

enum { KIND_IMAGE = 1, KIND_LIST, KIND_CLASSIFIER, KIND_RESULTS };

typedef struct
{
  int width, height, dimension;
  unsigned char *pixels; /* plane after plane, each row after row */
} CvbImage;

/* The handle table: a handle is the 1-based index of its entry, never reused. */
intptr_t HandleAdd(int kind, void *object, void (*destroy)(void *));
void *HandleGet(intptr_t handle, int kind);
bool HandleShare(intptr_t handle, int kind);
bool HandleRelease(intptr_t handle, int kind);

CvbImage *ImageOf(intptr_t handle);
intptr_t NewImage(int width, int height, int dimension, CvbImage **image);
unsigned char *ImagePixel(CvbImage *image, int plane, int x, int y);
int ImageGray(CvbImage *image, int x, int y);

#endif
