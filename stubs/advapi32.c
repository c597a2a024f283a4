/* Stand-in for the advapi32 account calls ISIEAgent makes: LookupAccountName gives a SID made
   from the account name, ConvertSidToStringSid writes it as "S-1-5-21-...". Strings are UTF-8
   (CharSet.Auto under Mono); the last error is errno. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define SUB_AUTHORITIES 5
#define SID_SIZE (8 + 4 * SUB_AUTHORITIES)

static const char domain_name[] = "LOCALHOST";

static uint32_t hash(const char *text, uint32_t seed)
{
    uint32_t h = 2166136261u ^ seed;
    for (; *text; text++)
        h = (h ^ (unsigned char)*text) * 16777619u;
    return h;
}

int LookupAccountName(const char *system_name, const char *account_name, unsigned char *sid,
                      uint32_t *sid_size, char *domain, uint32_t *domain_size, int *use)
{
    uint32_t sub[SUB_AUTHORITIES] = { 21, hash(account_name, 1), hash(account_name, 2),
                                      hash(account_name, 3), 1000 };
    (void)system_name;
    if (sid == NULL || *sid_size < SID_SIZE || domain == NULL || *domain_size < sizeof domain_name) {
        *sid_size = SID_SIZE;
        *domain_size = sizeof domain_name;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    sid[0] = 1;
    sid[1] = SUB_AUTHORITIES;
    memcpy(sid + 2, "\0\0\0\0\0\5", 6);
    memcpy(sid + 8, sub, sizeof sub);
    *sid_size = SID_SIZE;
    strcpy(domain, domain_name);
    *domain_size = sizeof domain_name - 1;
    *use = 1; /* SidTypeUser */
    return 1;
}

int ConvertSidToStringSid(const unsigned char *sid, char **text)
{
    uint32_t sub;
    int i, used;
    char *out = malloc(16 + 11 * sid[1]);
    if (out == NULL)
        return 0;
    used = sprintf(out, "S-%u-%u", sid[0], sid[7]);
    for (i = 0; i < sid[1]; i++) {
        memcpy(&sub, sid + 8 + 4 * i, 4);
        used += sprintf(out + used, "-%u", sub);
    }
    *text = out;
    return 1;
}
