/* Stand-in for Axcon.dll, the accelerometer driver library AccelerometerSensor reads: registration
 * and readings in counts of 0.0098 m/s² (1000 counts = 9.8 m/s²), taken from SLEEPSENSE_SENSOR_FILE
 * (see sensorfile.h). */
#define _GNU_SOURCE
#include <stdint.h>
#include "sensorfile.h"

/* AccelerometerSensor.AccelerationReading: three counts, then two reserved ints. */
typedef struct {
    int16_t x;
    int16_t y;
    int16_t z;
    int32_t reserved0;
    int32_t reserved1;
} AccelerationReading;

int32_t TSRegisterAcceleration(void *module, uint32_t interval, uint32_t *handle)
{
    *handle = 1;
    return 0;
}

int32_t TSDeregisterAcceleration(uint32_t handle)
{
    return 0;
}

static int16_t to_counts(double value)
{
    double counts = value / 0.0098;
    return (int16_t)(counts >= 0.0 ? counts + 0.5 : counts - 0.5);
}

int32_t TSGetAcceleration(uint32_t handle, AccelerationReading *reading)
{
    double v[3];
    sensor_read(v);
    reading->x = to_counts(v[0]);
    reading->y = to_counts(v[1]);
    reading->z = to_counts(v[2]);
    return 0;
}
