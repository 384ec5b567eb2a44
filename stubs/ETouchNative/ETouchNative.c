/* Stands in for the KVM SDK's native ETouchNative.dll: XG_ETouch_Config returns the SDK config JSON, read from
   ETouchConfig.json in the working directory when there is one, else defaults pointing at the loopback hub of
   stubs/ETouchHub. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char *default_config =
    "{\"dataChannel\":\"HidCommand\",\"iceServer\":\"stun:127.0.0.1:3478\",\"turnServer\":\"turn:127.0.0.1:3478\","
    "\"turnUserName\":\"etouch\",\"turnPassword\":\"etouch\",\"signalrUrl\":\"http://127.0.0.1:9905/hub\"}";

/* The caller frees the returned string (the runtime releases string results with free). */
char *XG_ETouch_Config(void)
{
    FILE *file = fopen("ETouchConfig.json", "rb");
    if (file == NULL)
        return strdup(default_config);
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    char *json = malloc(size + 1);
    size_t read = json != NULL ? fread(json, 1, size, file) : 0;
    fclose(file);
    if (json != NULL)
        json[read] = '\0';
    return json;
}
