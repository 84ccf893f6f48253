/*
 * Stand-in for DffmpegLib, the native video conversion library that VideoDownload calls through
 * DllImport (no registry serves it). It hands the work on to an ffmpeg program (Debian's ffmpeg):
 * ConvertMovie converts sourceMovie to the format SOptions names, beside it under the same name with
 * that format's extension in lower case, applying each option that is not "Auto" or 0; progress
 * (durations in milliseconds) and messages go to the callbacks. StopConvert ends a running conversion.
 */
#include <ctype.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/wait.h>
#include <unistd.h>

#define StructStringSize 500

typedef void (*messageConvertProgress)(const char *message);
typedef void (*informationConvertProgress)(int Aindex, int AFrameNumber, int AFPS, int ACurrentDuration,
                                           double AQuality, double ABitRate, long long ACurrentSize,
                                           int ATotalOutputDuration);

typedef struct
{
    char oFormat[StructStringSize];
    char oNorm[StructStringSize];
    char oAudioChannel[StructStringSize];
    int oAudioSampleRate;
    char oVideoFrameSize[StructStringSize];
    int oVideoFrameRate;
    char oAspectRatio[StructStringSize];
    int oVideoBitRate;
    int oAudioBitRate;
    char oAudioEncoder[StructStringSize];
    char oVideoEncoder[StructStringSize];
    char oOutputFile[StructStringSize];
} SOptions;

static char ffmpeg[4096] = "ffmpeg";
static volatile pid_t converting = 0;
static volatile int stopped = 0;

static void to_local_path(char *path)
{
    for (; *path; path++)
        if (*path == '\\') *path = '/';
}

static int is_set(const char *option)
{
    return option[0] != 0 && strcasecmp(option, "Auto") != 0;
}

static void add(char **arguments, int *count, const char *argument)
{
    arguments[(*count)++] = strdup(argument);
}

static void add_number(char **arguments, int *count, const char *name, int value, const char *unit)
{
    char text[32];
    snprintf(text, sizeof text, "%d%s", value, unit);
    add(arguments, count, name);
    add(arguments, count, text);
}

void InitLib(const char *ffmpegLibPath, messageConvertProgress convertMessage)
{
    if (ffmpegLibPath == NULL || ffmpegLibPath[0] == 0) strcpy(ffmpeg, "ffmpeg");
    else
    {
        snprintf(ffmpeg, sizeof ffmpeg, "%s/ffmpeg", ffmpegLibPath);
        to_local_path(ffmpeg);
    }
}

void StopConvert(messageConvertProgress convertMessage)
{
    pid_t pid = converting;
    if (pid > 0)
    {
        stopped = 1;
        kill(pid, SIGTERM);
    }
}

void CloseLib(messageConvertProgress convertMessage)
{
    StopConvert(convertMessage);
    strcpy(ffmpeg, "ffmpeg");
}

int ConvertMovie(int thisDarkness, const char *sourceMovie, messageConvertProgress convertMessage,
                 informationConvertProgress convertProgress, int ThreadCount, SOptions *opt)
{
    char *arguments[64], source[4096], output[4096], format[StructStringSize], line[4096], last[4096] = "";
    int count = 0, channel[2], status, hours, minutes, total = 0, current = 0, frame = 0;
    double seconds, fps = 0, bitRate = 0;
    long long size = 0;
    FILE *progress;
    pid_t pid;

    snprintf(source, sizeof source, "%s", sourceMovie);
    to_local_path(source);
    for (int i = 0; (format[i] = tolower((unsigned char)opt->oFormat[i])) != 0; i++);
    if (opt->oOutputFile[0] != 0) snprintf(output, sizeof output, "%s", opt->oOutputFile);
    else
    {
        char *dot = strrchr(source, '.'), *slash = strrchr(source, '/');
        int stem = (dot != NULL && (slash == NULL || dot > slash)) ? (int)(dot - source) : (int)strlen(source);
        snprintf(output, sizeof output, "%.*s.%s", stem, source, format);
    }
    to_local_path(output);

    add(arguments, &count, ffmpeg);
    add(arguments, &count, "-hide_banner");
    add(arguments, &count, "-nostats");
    add(arguments, &count, "-y");
    add(arguments, &count, "-i");
    add(arguments, &count, source);
    if (ThreadCount > 0) add_number(arguments, &count, "-threads", ThreadCount, "");
    if (is_set(opt->oVideoFrameSize)) { add(arguments, &count, "-s"); add(arguments, &count, opt->oVideoFrameSize); }
    if (opt->oVideoFrameRate > 0) add_number(arguments, &count, "-r", opt->oVideoFrameRate, "");
    if (is_set(opt->oAspectRatio)) { add(arguments, &count, "-aspect"); add(arguments, &count, opt->oAspectRatio); }
    if (opt->oVideoBitRate > 0) add_number(arguments, &count, "-b:v", opt->oVideoBitRate, "k");
    if (opt->oAudioBitRate > 0) add_number(arguments, &count, "-b:a", opt->oAudioBitRate, "k");
    if (opt->oAudioSampleRate > 0) add_number(arguments, &count, "-ar", opt->oAudioSampleRate, "");
    if (is_set(opt->oAudioChannel)) add_number(arguments, &count, "-ac", strcasecmp(opt->oAudioChannel, "Mono") == 0 ? 1 : 2, "");
    if (is_set(opt->oVideoEncoder)) { add(arguments, &count, "-c:v"); add(arguments, &count, opt->oVideoEncoder); }
    else if (strcmp(format, "3gp") == 0) { add(arguments, &count, "-c:v"); add(arguments, &count, "libx264"); } /* ffmpeg's h263 takes few frame sizes */
    if (is_set(opt->oAudioEncoder)) { add(arguments, &count, "-c:a"); add(arguments, &count, opt->oAudioEncoder); }
    else if (strcmp(format, "3gp") == 0) { add(arguments, &count, "-c:a"); add(arguments, &count, "aac"); } /* amr takes 8 kHz mono only */
    add(arguments, &count, "-progress");
    add(arguments, &count, "pipe:1");
    add(arguments, &count, "-f");
    add(arguments, &count, format);
    add(arguments, &count, output);
    arguments[count] = NULL;

    if (pipe(channel) != 0 || (pid = fork()) < 0)
    {
        convertMessage("cannot start ffmpeg");
        return -1;
    }
    if (pid == 0)
    {
        dup2(channel[1], 1);
        dup2(channel[1], 2);
        close(channel[0]);
        close(channel[1]);
        execvp(ffmpeg, arguments);
        printf("cannot start %s\n", ffmpeg);
        _exit(127);
    }
    for (int i = 0; i < count; i++)
        free(arguments[i]);
    stopped = 0;
    converting = pid;
    close(channel[1]);
    progress = fdopen(channel[0], "r");
    while (fgets(line, sizeof line, progress) != NULL)
    {
        char *value = strchr(line, '=') ? strchr(line, '=') + 1 : line, *duration = strstr(line, "Duration: ");
        line[strcspn(line, "\r\n")] = 0;
        if (total == 0 && duration != NULL && sscanf(duration, "Duration: %d:%d:%lf", &hours, &minutes, &seconds) == 3)
            total = (int)(((hours * 60 + minutes) * 60 + seconds) * 1000);
        else if (strncmp(line, "frame=", 6) == 0) frame = atoi(value);
        else if (strncmp(line, "fps=", 4) == 0) fps = atof(value);
        else if (strncmp(line, "bitrate=", 8) == 0) bitRate = atof(value);
        else if (strncmp(line, "total_size=", 11) == 0) size = atoll(value);
        else if (strncmp(line, "out_time_us=", 12) == 0) current = (int)(atoll(value) / 1000);
        else if (strncmp(line, "progress=", 9) == 0)
            convertProgress(0, frame, (int)fps, current, 0, bitRate, size, total);
        else if (strchr(line, '=') == NULL && line[0] != 0) snprintf(last, sizeof last, "%s", line);
    }
    fclose(progress);
    waitpid(pid, &status, 0);
    converting = 0;
    if (stopped)
    {
        convertMessage("converting stopped");
        return 2;
    }
    if (!WIFEXITED(status) || WEXITSTATUS(status) != 0)
    {
        convertMessage(last[0] != 0 ? last : "converting error");
        return 1;
    }
    return 0;
}
