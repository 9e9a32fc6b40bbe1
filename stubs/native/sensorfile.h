/* Shared by the accelerometer stand-ins (Axcon.c, SamsungMobileSDK_2.c): each read takes the next
 * line "x y z" (m/s²) of the file named by SLEEPSENSE_SENSOR_FILE; after the last line that line
 * repeats. Without the variable (or without the file) the phone lies still face up. Each library
 * keeps its own place in the file; a new file name starts from its first line. */
#include <locale.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SENSOR_GRAVITY 9.80665

static FILE *sensor_file;
static char sensor_file_name[4096];
static double sensor_last[3] = { 0.0, 0.0, SENSOR_GRAVITY };

static int sensor_parse(const char *line, double v[3])
{
    /* The numbers are read in the C locale whatever the process's locale. */
    locale_t c_locale = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    locale_t previous = uselocale(c_locale);
    char *end;
    int i, n = 0;
    const char *p = line;
    for (i = 0; i < 3; i++) {
        v[i] = strtod(p, &end);
        if (end == p)
            break;
        p = end;
        n++;
    }
    uselocale(previous);
    freelocale(c_locale);
    return n == 3;
}

static void sensor_read(double v[3])
{
    const char *name = getenv("SLEEPSENSE_SENSOR_FILE");
    char line[512];
    double next[3];
    if (name == NULL || name[0] == '\0') {
        v[0] = 0.0; v[1] = 0.0; v[2] = SENSOR_GRAVITY;
        return;
    }
    if (strcmp(name, sensor_file_name) != 0) {
        if (sensor_file != NULL)
            fclose(sensor_file);
        sensor_file = fopen(name, "r");
        strncpy(sensor_file_name, name, sizeof(sensor_file_name) - 1);
        sensor_last[0] = 0.0; sensor_last[1] = 0.0; sensor_last[2] = SENSOR_GRAVITY;
    }
    /* Lines that hold no three numbers (blank lines) are passed over. */
    while (sensor_file != NULL && fgets(line, sizeof(line), sensor_file) != NULL) {
        if (sensor_parse(line, next)) {
            memcpy(sensor_last, next, sizeof(next));
            break;
        }
    }
    memcpy(v, sensor_last, sizeof(sensor_last));
}
