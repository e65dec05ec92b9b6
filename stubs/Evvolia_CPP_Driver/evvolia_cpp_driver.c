/*
 * Stand-in for the tracker's native driver, Evvolia_CPP_Driver.dll, which is a device driver that
 * these machines lack. It is not the real driver: instead of the tracker it reads samples from the
 * text file that the environment variable EVVOLIA_DRIVER_SAMPLES names, one a line:
 *     timestamp uid posX posY posZ quatX quatY quatZ quatW
 * connect starts a thread that hands each sample to the callback, in file order, and then stays
 * connected until disconnect. Built with gcc into a shared library of that exact name.
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef void (*evvolia_callback)(int timestamp, int uid, float posX, float posY, float posZ,
                                 float quatX, float quatY, float quatZ, float quatW);

static pthread_t reader;
static FILE *samples;
static evvolia_callback sample_callback;
static volatile int running;
static volatile int stop_requested;

static void *read_samples(void *arg)
{
    int timestamp, uid;
    float posX, posY, posZ, quatX, quatY, quatZ, quatW;
    char line[512];

    (void)arg;
    while (!stop_requested && fgets(line, sizeof line, samples) != NULL) {
        if (sscanf(line, "%d %d %f %f %f %f %f %f %f", &timestamp, &uid, &posX, &posY, &posZ,
                   &quatX, &quatY, &quatZ, &quatW) == 9)
            sample_callback(timestamp, uid, posX, posY, posZ, quatX, quatY, quatZ, quatW);
    }
    fclose(samples);
    /* the file is done; the link stays up until disconnect */
    while (!stop_requested)
        usleep(10000);
    running = 0;
    return NULL;
}

/* returns 0 when the samples file cannot be opened */
int connect(evvolia_callback callback)
{
    const char *path = getenv("EVVOLIA_DRIVER_SAMPLES");

    samples = path != NULL ? fopen(path, "r") : NULL;
    if (samples == NULL)
        return 0;
    sample_callback = callback;
    stop_requested = 0;
    running = 1;
    if (pthread_create(&reader, NULL, read_samples, NULL) != 0) {
        running = 0;
        fclose(samples);
        return 0;
    }
    return 1;
}

void disconnect(void)
{
    if (!running)
        return;
    stop_requested = 1;
    pthread_join(reader, NULL);
}

int isRunning(void)
{
    return running;
}
