/* Stand-in for the native helper library mantoMNIST: centre of weight and black box of a plane of
   an image in a region. */
#include "CvbImage.h"

/* Clips the region to the image; false when nothing is left of it. */
static bool Clip(CvbImage *image, int *left, int *top, int *right, int *bottom)
{
  *left = *left < 0 ? 0 : *left;
  *top = *top < 0 ? 0 : *top;
  *right = *right >= image->width ? image->width - 1 : *right;
  *bottom = *bottom >= image->height ? image->height - 1 : *bottom;
  return *left <= *right && *top <= *bottom;
}

int CenterOfWeight(intptr_t img, int black, int index, int left, int top, int right, int bottom, int *xCenter, int *yCenter)
{
  CvbImage *image = ImageOf(img);
  double weights = 0, x = 0, y = 0;
  bool inside = image && Clip(image, &left, &top, &right, &bottom);
  for (int py = top; inside && py <= bottom; py++)
    for (int px = left; px <= right; px++)
    {
      unsigned char *pixel = ImagePixel(image, index, px, py);
      int weight = !pixel ? 0 : black ? 255 - *pixel : *pixel;
      weights += weight;
      x += (double)weight * px;
      y += (double)weight * py;
    }
  *xCenter = weights > 0 ? (int)(x / weights + 0.5) : -1;
  *yCenter = weights > 0 ? (int)(y / weights + 0.5) : -1;
  return weights > 0;
}

int BlackBox(intptr_t img, int index, int left, int top, int right, int bottom, int threshold, int *boxL, int *boxT, int *boxR, int *boxB)
{
  CvbImage *image = ImageOf(img);
  *boxL = *boxT = *boxR = *boxB = -1;
  bool inside = image && Clip(image, &left, &top, &right, &bottom);
  for (int py = top; inside && py <= bottom; py++)
    for (int px = left; px <= right; px++)
    {
      unsigned char *pixel = ImagePixel(image, index, px, py);
      if (!pixel || *pixel < threshold)
        continue;
      if (*boxL < 0 || px < *boxL)
        *boxL = px;
      if (*boxR < px)
        *boxR = px;
      if (*boxT < 0)
        *boxT = py;
      *boxB = py;
    }
  return *boxL >= 0;
}
