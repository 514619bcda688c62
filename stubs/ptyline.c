/* Stand-in for a serial line's modem lines on a pseudo-terminal (preloaded): all low. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	int (*real)(int, unsigned long, void *) = dlsym(RTLD_NEXT, "ioctl");
	va_list args;
	va_start(args, request);
	void *arg = va_arg(args, void *);
	va_end(args);
	int result = real(fd, request, arg);
	if (result == -1 && errno == ENOTTY && request == TIOCMGET)
	{
		*(int *) arg = 0;
		return 0;
	}
	return result;
}
