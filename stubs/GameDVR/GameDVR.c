/* Plain stand-in of the native Game DVR library: no capture device, it keeps what the wrapper drives and reports at once. */
#include <stdint.h>
#include <stdio.h>

/* GameDVRResult in DVR/src/DVR/GameDVRPlugin.cs */
enum { SUCCESS = 0, FAILED_NOTREADY = 3 };

#define MAX_RECORDINGS 64

typedef void (*OnRecordCompletedDelegate)(int32_t userId, uint32_t returnCode);

typedef struct
{
	int32_t recording[MAX_RECORDINGS]; /* users whose recording runs */
	int count;
} GameDVR;

static GameDVR dvr;
static OnRecordCompletedDelegate onCompleted;

static void Complete(int32_t userId, uint32_t returnCode)
{
	if (onCompleted)
		onCompleted(userId, returnCode);
}

static int Find(GameDVR *self, int32_t userId)
{
	for (int i = 0; i < self->count; i++)
		if (self->recording[i] == userId)
			return i;
	return -1;
}

/* Ends the user's recording; 0 if none ran. */
static int Stop(GameDVR *self, int32_t userId)
{
	int i = Find(self, userId);
	if (i < 0)
		return 0;
	self->recording[i] = self->recording[--self->count];
	return 1;
}

int InitializePlugin(void) { return 0; }

int AmFullyInitialized(void) { return 1; }

GameDVR *GameDVR_Init(void) { return &dvr; }

void GameDVR_CancelRecord(GameDVR *self, int32_t userId) { Stop(self, userId); }

void GameDVR_StartRecord(GameDVR *self, int32_t userId)
{
	if (Find(self, userId) < 0 && self->count < MAX_RECORDINGS)
		self->recording[self->count++] = userId;
}

void GameDVR_StopRecord(GameDVR *self, int32_t userId, const char *momentId, const char *clipName)
{
	Complete(userId, Stop(self, userId) ? SUCCESS : FAILED_NOTREADY);
}

void GameDVR_RecordPastDuration(GameDVR *self, int32_t userId, float duration, const char *momentId, const char *clipName)
{
	Complete(userId, SUCCESS);
}

void GameDVR_RecordForDuration(GameDVR *self, int32_t userId, float duration, const char *momentId, const char *clipName)
{
	Complete(userId, SUCCESS);
}

void GameDVR_GetClips(GameDVR *self, int32_t userId) { Complete(userId, SUCCESS); }

void RegisterOnDRVCompletedCallback(OnRecordCompletedDelegate callback) { onCompleted = callback; }

void RemoveOnDRVCompletedCallback(OnRecordCompletedDelegate callback)
{
	if (onCompleted == callback)
		onCompleted = NULL;
}

/* message: null-terminated UTF-16, written to stderr as UTF-8 */
void LogCallbackException(const uint16_t *message)
{
	for (; *message; message++)
	{
		uint32_t c = *message;
		if (c >= 0xD800 && c < 0xDC00 && message[1] >= 0xDC00 && message[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++message - 0xDC00);
		if (c < 0x80)
			fputc(c, stderr);
		else if (c < 0x800)
			fprintf(stderr, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else if (c < 0x10000)
			fprintf(stderr, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
		else
			fprintf(stderr, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
	fputc('\n', stderr);
}
