/* Stand-in for the native SimpleShareDataWrapper.dll of the shared views (part 033), which zips a folder into a file:
 * every file under the folder (the archive itself left out, since it is written inside the folder) is stored in a plain
 * zip archive under its path relative to the folder. Paths come as UTF-16, as the part's P/Invoke passes them. */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

typedef struct
{
    FILE *out;
    struct stat archive;
    unsigned char *central;
    size_t centralSize, centralCapacity;
    unsigned entries;
    int failed;
} Zip;

static uint32_t Crc32(const unsigned char *data, size_t length)
{
    uint32_t crc = 0xFFFFFFFFu;
    for (size_t i = 0; i < length; i++)
    {
        crc ^= data[i];
        for (int bit = 0; bit < 8; bit++)
            crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1u)));
    }
    return ~crc;
}

static void Put16(unsigned char *p, unsigned v) { p[0] = v & 0xFF; p[1] = (v >> 8) & 0xFF; }
static void Put32(unsigned char *p, uint32_t v) { Put16(p, v & 0xFFFF); Put16(p + 2, v >> 16); }

/* One file: its local header and data, and its central directory record kept for the end. */
static void AddFile(Zip *zip, const char *path, const char *name, const struct stat *info)
{
    size_t size = (size_t)info->st_size, nameLength = strlen(name);
    unsigned char *data = malloc(size ? size : 1), header[46];
    FILE *in = fopen(path, "rb");
    if (!data || !in || fread(data, 1, size, in) != size)
    {
        zip->failed = 1;
        if (in) fclose(in);
        free(data);
        return;
    }
    fclose(in);
    struct tm *t = localtime(&info->st_mtime);
    unsigned dosTime = (t->tm_hour << 11) | (t->tm_min << 5) | (t->tm_sec / 2);
    unsigned dosDate = ((t->tm_year - 80) << 9) | ((t->tm_mon + 1) << 5) | t->tm_mday;
    uint32_t crc = Crc32(data, size), offset = (uint32_t)ftell(zip->out);

    memset(header, 0, sizeof header);
    Put32(header, 0x04034b50); Put16(header + 4, 20); Put16(header + 6, 0x0800);
    Put16(header + 10, dosTime); Put16(header + 12, dosDate); Put32(header + 14, crc);
    Put32(header + 18, (uint32_t)size); Put32(header + 22, (uint32_t)size); Put16(header + 26, (unsigned)nameLength);
    fwrite(header, 1, 30, zip->out);
    fwrite(name, 1, nameLength, zip->out);
    fwrite(data, 1, size, zip->out);
    free(data);

    if (zip->centralSize + 46 + nameLength > zip->centralCapacity)
    {
        zip->centralCapacity = 2 * (zip->centralSize + 46 + nameLength);
        zip->central = realloc(zip->central, zip->centralCapacity);
    }
    unsigned char *record = zip->central + zip->centralSize;
    memset(record, 0, 46);
    Put32(record, 0x02014b50); Put16(record + 4, 20); Put16(record + 6, 20); Put16(record + 8, 0x0800);
    Put16(record + 12, dosTime); Put16(record + 14, dosDate); Put32(record + 16, crc);
    Put32(record + 20, (uint32_t)size); Put32(record + 24, (uint32_t)size); Put16(record + 28, (unsigned)nameLength);
    Put32(record + 42, offset);
    memcpy(record + 46, name, nameLength);
    zip->centralSize += 46 + nameLength;
    zip->entries++;
}

static void AddFolder(Zip *zip, const char *folder, const char *prefix)
{
    DIR *dir = opendir(folder);
    if (!dir)
    {
        zip->failed = 1;
        return;
    }
    for (struct dirent *entry; (entry = readdir(dir)) != NULL;)
    {
        if (!strcmp(entry->d_name, ".") || !strcmp(entry->d_name, ".."))
            continue;
        char path[4096], name[4096];
        struct stat info;
        snprintf(path, sizeof path, "%s/%s", folder, entry->d_name);
        snprintf(name, sizeof name, "%s%s", prefix, entry->d_name);
        if (stat(path, &info) != 0)
            continue;
        if (S_ISDIR(info.st_mode))
        {
            strcat(name, "/");
            AddFolder(zip, path, name);
        }
        else if (S_ISREG(info.st_mode) && !(info.st_dev == zip->archive.st_dev && info.st_ino == zip->archive.st_ino))
            AddFile(zip, path, name, &info);
    }
    closedir(dir);
}

/* UTF-16 to UTF-8. */
static void Utf8(const uint16_t *text, char *out, size_t capacity)
{
    size_t n = 0;
    for (; *text && n + 4 < capacity; text++)
    {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

/* Zips the source folder into the destination file; when the folder can't be read whole, no file is left. */
void SimpleShareDataWrapper_Zip(const uint16_t *sourceDirectoryPath, const uint16_t *destinationFilePath)
{
    char source[4096], destination[4096];
    unsigned char end[22];
    Zip zip = { 0 };
    Utf8(sourceDirectoryPath, source, sizeof source);
    Utf8(destinationFilePath, destination, sizeof destination);
    if (!(zip.out = fopen(destination, "wb")))
        return;
    fstat(fileno(zip.out), &zip.archive);
    AddFolder(&zip, source, "");

    uint32_t centralOffset = (uint32_t)ftell(zip.out);
    fwrite(zip.central, 1, zip.centralSize, zip.out);
    memset(end, 0, sizeof end);
    Put32(end, 0x06054b50); Put16(end + 8, zip.entries); Put16(end + 10, zip.entries);
    Put32(end + 12, (uint32_t)zip.centralSize); Put32(end + 16, centralOffset);
    fwrite(end, 1, sizeof end, zip.out);
    free(zip.central);
    if (fclose(zip.out) != 0 || zip.failed)
        remove(destination);
}
