/* Stand-in for ISPrefs.dll, the licence library CPrefsService imports by ordinal (#47 to #64).
   The real library can't be had, so this one always refuses: no registered user, the trial has
   expired, limited mode, no registration code shown. The dialog calls only write one line on
   stderr. Text buffers are UTF-16 (CharSet.Unicode) and never written past the size given. */
#include <stdint.h>
#include <stdio.h>

typedef uint16_t wchar;

static void copy_text(wchar *buffer, int size, const char *text)
{
    int i = 0;
    if (buffer == NULL || size <= 0)
        return;
    for (; text[i] && i < size - 1; i++)
        buffer[i] = (unsigned char)text[i];
    buffer[i] = 0;
}

static void dialog(const char *name)
{
    fprintf(stderr, "ISPrefs stand-in: %s has no dialog here; the licence is refused.\n", name);
}

int PopUpNagUI(void *parent) { (void)parent; dialog("PopUpNagUI"); return 0; }
void PopUpNagPrint(void *parent) { (void)parent; dialog("PopUpNagPrint"); }
void AskForRegistrationCode(void *parent) { (void)parent; dialog("AskForRegistrationCode"); }
int GetCertDesc(wchar *buffer, int size)
{
    copy_text(buffer, size, "Licence stand-in: no certificate.");
    return 0;
}
int IsTrialExpired(void) { return 1; }
/* The caller passes no size; its buffer holds 500 characters. */
int GetRegisterUserName(wchar *buffer) { copy_text(buffer, 500, ""); return 0; }
void GetExpiryCountOrRegKey(wchar *buffer, int size)
{
    copy_text(buffer, size, "Licence stand-in: the trial has expired.");
}
void ShowExpiredDlg(void *parent) { (void)parent; dialog("ShowExpiredDlg"); }
int GetProdVersion(wchar *buffer, int size)
{
    copy_text(buffer, size, "Licence stand-in, refuses every licence");
    return 0;
}
int IsShowRegCode(void) { return 0; }
int GetRegistrationDesc(wchar *buffer, int size)
{
    copy_text(buffer, size, "Licence stand-in: not registered. ");
    return 0;
}
int ClearRegistrationInfo(void) { return 0; }
int IsLimitedMode(void) { return 1; }

#define ORDINAL(number, function) \
    __asm__(".globl \"#" #number "\"\n.set \"#" #number "\", " #function)
ORDINAL(47, PopUpNagUI);
ORDINAL(48, PopUpNagPrint);
ORDINAL(49, AskForRegistrationCode);
ORDINAL(50, GetCertDesc);
ORDINAL(51, IsTrialExpired);
ORDINAL(52, GetRegisterUserName);
ORDINAL(53, GetExpiryCountOrRegKey);
ORDINAL(54, ShowExpiredDlg);
ORDINAL(56, GetProdVersion);
ORDINAL(57, IsShowRegCode);
ORDINAL(58, GetRegistrationDesc);
ORDINAL(63, ClearRegistrationInfo);
ORDINAL(64, IsLimitedMode);
