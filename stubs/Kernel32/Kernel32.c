/* Stand-in for Windows' Kernel32 GetComputerNameEx, for non-Windows builds of SPIStdBaseWLib.
 * Answers the DNS host name kinds that MachineName asks for with this machine's host name
 * up to the first dot, under the Windows contract for the buffer size. */
#include <string.h>
#include <unistd.h>

enum { ComputerNameDnsHostname = 1, ComputerNamePhysicalDnsHostname = 5 };

int GetComputerNameEx(int NameType, char *lpBuffer, int *lpnSize)
{
    char Name[256] = "";
    size_t Length;

    if ((NameType != ComputerNameDnsHostname && NameType != ComputerNamePhysicalDnsHostname)
        || gethostname(Name, sizeof(Name) - 1) != 0)
    {
        return 0;
    }
    Length = strcspn(Name, ".");
    if ((int)Length >= *lpnSize)
    {
        *lpnSize = (int)Length + 1;
        return 0;
    }
    memcpy(lpBuffer, Name, Length);
    lpBuffer[Length] = '\0';
    *lpnSize = (int)Length;
    return 1;
}
