/*
 * Stand-ins for the Windows calls FolderSyncApp makes that Mono lacks.
 * GetComputerName (kernel32): this machine's host name.
 * WNetAddConnection2 (mpr.dll), used by ConnectFolder. There is no SMB host here: under MONO_IOMAP=all the program reaches \\NAME\share\sub as
 * the local path /NAME/share/sub, so "connecting" succeeds when that folder exists.
 */
#include <stdint.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef struct {
	uint32_t dwScope, dwType, dwDisplayType, dwUsage;
	const uint16_t *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCEW;

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67

int WNetAddConnection2W(const NETRESOURCEW *res, const uint16_t *password, const uint16_t *user, uint32_t flags)
{
	char path[4096];
	int n = 0;
	struct stat st;
	const uint16_t *p;

	if (!res || !res->lpRemoteName)
		return ERROR_BAD_NET_NAME;
	p = res->lpRemoteName;
	/* \\NAME\share -> /NAME/share: leading backslashes become one '/', the others '/' too. */
	while (*p == '\\' || *p == '/')
		p++;
	path[n++] = '/';
	for (; *p && n < (int)sizeof(path) - 1; p++)
		path[n++] = (*p == '\\') ? '/' : (char)*p;
	path[n] = 0;
	return (stat(path, &st) == 0 && S_ISDIR(st.st_mode)) ? NO_ERROR : ERROR_BAD_NET_NAME;
}

int WNetAddConnection2(const NETRESOURCEW *res, const uint16_t *password, const uint16_t *user, uint32_t flags)
{
	return WNetAddConnection2W(res, password, user, flags);
}

/* ANSI form as FolderSyncApp's Tools declares it: the size is passed in and the length comes back. */
int GetComputerName(char *buffer, int64_t *size)
{
	if (gethostname(buffer, (size_t)*size) != 0)
		return 0;
	buffer[*size - 1] = 0;
	*size = (int64_t)strlen(buffer);
	return 1;
}
