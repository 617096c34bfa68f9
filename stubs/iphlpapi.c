/*
 * Stand-in for the Windows network libraries that MacResolver calls through
 * DllImport (Iphlpapi.dll and Ws2_32.dll), built by stubs/run as libIphlpapi.so
 * and libWs2_32.so. inet_addr is the C library's own. SendARP sends nothing on
 * the network: it looks the address up in the kernel's ARP table.
 */
#include <stdio.h>
#include <arpa/inet.h>

#define ERROR_BAD_NET_NAME 67

int SendARP(int dest, int host, unsigned char *mac, int *length)
{
    char line[256], ip[64], hw[64];
    unsigned int type, flags, b[6];
    int i, result = ERROR_BAD_NET_NAME;
    FILE *arp = fopen("/proc/net/arp", "r");

    if (arp == NULL)
        return result;
    fgets(line, sizeof line, arp); /* column headings */
    while (fgets(line, sizeof line, arp) != NULL) {
        if (sscanf(line, "%63s %x %x %63s", ip, &type, &flags, hw) != 4
            || (int)inet_addr(ip) != dest || !(flags & 0x2)
            || sscanf(hw, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) != 6)
            continue;
        for (i = 0; i < 6; i++)
            mac[i] = (unsigned char)b[i];
        *length = 6;
        result = 0;
        break;
    }
    fclose(arp);
    return result;
}
