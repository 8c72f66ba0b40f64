/* Stands in for SendARP of the Windows IP Helper API (IpHlpApi.dll) under Mono on Linux:
   answers from this machine's ARP table (/proc/net/arp) instead of sending an ARP request.
   Build: gcc -shared -fPIC -O2 -o libiphlpapi.so sendarp.c */
#include <stdio.h>
#include <string.h>
#include <arpa/inet.h>

#define ERROR_BAD_NET_NAME 67

int SendARP(unsigned int dest, unsigned int src, void *mac, unsigned int *len)
{
    char line[256], ip[64], hw[32];
    unsigned int flags, b[6];
    struct in_addr a;
    FILE *f = fopen("/proc/net/arp", "r");
    (void)src;
    if (!f) return ERROR_BAD_NET_NAME;
    a.s_addr = dest;
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, "%63s %*s %x %31s", ip, &flags, hw) != 3 || strcmp(ip, inet_ntoa(a)) || !(flags & 2)
            || sscanf(hw, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) != 6)
            continue;
        fclose(f);
        for (int i = 0; i < 6; i++) ((unsigned char *)mac)[i] = (unsigned char)b[i];
        *len = 6;
        return 0;
    }
    fclose(f);
    return ERROR_BAD_NET_NAME;
}
