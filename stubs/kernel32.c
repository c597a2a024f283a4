/* Stand-in for kernel32's LocalFree, which ISIEAgent calls on the string ConvertSidToStringSid
   hands it (allocated with malloc by the advapi32 stand-in). */
#include <stdlib.h>

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}
