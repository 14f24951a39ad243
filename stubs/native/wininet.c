/*
 * Stand-in for WinINet (wininet.dll, Windows only), loaded by Mono as libwininet.so from beside
 * the assemblies. InternetGetConnectedState reports a LAN connection while a network interface
 * other than loopback is up and running, and offline otherwise.
 */
#include <stddef.h>
#include <ifaddrs.h>
#include <net/if.h>

#define INTERNET_CONNECTION_LAN 0x02
#define INTERNET_CONNECTION_OFFLINE 0x20
#define INTERNET_CONNECTION_CONFIGURED 0x40

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *item;
    int connected = 0;
    (void)reserved;
    if (getifaddrs(&list) == 0) {
        for (item = list; item != NULL; item = item->ifa_next) {
            if ((item->ifa_flags & IFF_UP) && (item->ifa_flags & IFF_RUNNING) && !(item->ifa_flags & IFF_LOOPBACK)) {
                connected = 1;
                break;
            }
        }
        freeifaddrs(list);
    }
    if (flags != NULL)
        *flags = connected ? (INTERNET_CONNECTION_LAN | INTERNET_CONNECTION_CONFIGURED) : INTERNET_CONNECTION_OFFLINE;
    return connected;
}
