/* Stand-in for SamsungMobileSDK_2.dll, the Samsung Mobile SDK Accelerometer2 reads: the vector in
 * g (9.80665 m/s²), taken from SLEEPSENSE_SENSOR_FILE (see sensorfile.h). */
#define _GNU_SOURCE
#include <stdint.h>
#include "sensorfile.h"

typedef struct {
    float x;
    float y;
    float z;
} AccelerometerVector;

/* SMI_SUCCESS */
int32_t SmiAccelerometerGetVector(AccelerometerVector *vector)
{
    double v[3];
    sensor_read(v);
    vector->x = (float)(v[0] / SENSOR_GRAVITY);
    vector->y = (float)(v[1] / SENSOR_GRAVITY);
    vector->z = (float)(v[2] / SENSOR_GRAVITY);
    return 0;
}
