/* Stand-in for FTechUsbWrapperDllU.dll, the USB debugger's native library, and for the chip behind
   the debugger, for running the program without the device. It exports what src/DllDebuggerAPI.cs
   imports (__stdcall, UTF-16 strings) and simulates one debugger with one chip: 256 8-bit registers
   and 1024 MTP/e-fuse words, which change only when written. */
#include <windows.h>
#include <wchar.h>

#define MAX_REG_NUM 384
#define API(type) __declspec(dllexport) type __stdcall

/* Numbering of DllDebuggerAPI's enums. */
enum { CFG_READ = 1, CFG_WRITE, CFG_ERASE, CFG_BFLASH_READ = 5, CFG_CFLASH_READ };  /* enFT_GPLB32_CFG_RW */
enum { CMD_BIIC = 2, CMD_LBIC = 5 };                                                /* enFT_GPLB32_CMD */

typedef struct {
    unsigned short byRegisterNum;
    unsigned char byCheckOpt[MAX_REG_NUM];
    unsigned int adwRegAdd[MAX_REG_NUM], adwRegVal[MAX_REG_NUM];
} S_PreReg;
typedef struct { BOOL bDisplayd; unsigned short wHubIndex, wPortIndex; wchar_t tszDevSN[250]; } S_DevMapInfo;
typedef struct { unsigned char byStatusBuf[64]; } S_ByteArrayDef;

static const wchar_t SN[] = L"SIM-DEBUGGER-1";
static unsigned char reg[256] = { [1] = 2 };  /* register 1 holds the chip ID 2 that the ID read checks */
static unsigned char mtp[1024];
static unsigned char opt, acc;                /* last DLL_GPLB32SetOptType */

BOOL WINAPI DllMain(HINSTANCE h, DWORD why, LPVOID r)
{
    /* The boot block (words 0x000, backup 0x200) leaves the factory blank but with its CRC, one bit
       per word from word 88, low bit first: CRC-16 (0x1021, seed 0xFFFF) of 8 zero bytes. */
    if (why == DLL_PROCESS_ATTACH) {
        unsigned short crc = 0xFFFF;
        for (int i = 0; i < 64; i++)
            crc = (crc & 0x8000) ? (crc << 1) ^ 0x1021 : crc << 1;
        for (int i = 0; i < 16; i++)
            mtp[88 + i] = mtp[0x200 + 88 + i] = (crc >> i) & 1;
    }
    return TRUE;
}

API(BOOL) DLL_GPL32DownloaderInitialize(const wchar_t *conf, const wchar_t *script, void *callback) { return TRUE; }
API(BOOL) DLL_GPL32DownloaderEnumerateDevices(void) { return TRUE; }
API(int) DLL_GPL32DownloaderGetDeviceCount(void) { return 1; }
API(int) DLL_GPL32DownloaderGetDeviceSerial(int index, wchar_t *sn) { wcscpy(sn, SN); return 0; }
API(BOOL) DLL_GPL32DownloadPlugInDevice(unsigned short hub, unsigned short port, const wchar_t *sn) { return TRUE; }
API(BOOL) DLL_GPL32DownloadPlugOutDevice(unsigned short hub, unsigned short port, const wchar_t *sn) { return TRUE; }
API(BOOL) DLL_GPL32DownloaderSelectDevice(const wchar_t *sn) { return TRUE; }
API(BOOL) DLL_GPL32DownloaderCloseDevice(int index) { return TRUE; }
API(int) DLL_GPLB32DownloaderUninit(const wchar_t *sn) { return 0; }
API(int) DLL_GPL32DownloadUninitUSBAgentLib(void) { return 0; }

API(BOOL) DLL_GPDwnLibGetUSBPortInfoByIdx(int index, S_DevMapInfo *info)
{
    info->wHubIndex = info->wPortIndex = 1;
    wcscpy(info->tszDevSN, SN);
    return TRUE;
}

API(BOOL) DLL_GPLB32SetOptType(unsigned char byOptType, unsigned char byAccType)
{
    opt = byOptType;
    acc = byAccType;
    return TRUE;
}

/* write 0 reads, anything else writes. In the MTP/e-fuse block modes (write, erase, boot and
   code flash read over LBIC) adwRegAdd[0] is the start word, adwRegVal[0] the count and the words
   follow from adwRegVal[1]; an erase clears that many words, or the whole MTP for a count of 0.
   In the other modes the struct holds byRegisterNum register address/value pairs. Returns 0 for
   success. */
static int PassThrough(unsigned char write, S_PreReg *p)
{
    unsigned int i, a = p->adwRegAdd[0];
    /* Command 3 in mode (4, LBIC) asks the debugger for its status: the slave address last set
       at register 0x36, and 0 for a bus that is not stuck. */
    if (write == 3 && opt == 4 && acc == CMD_LBIC) {
        p->adwRegVal[0] = reg[0x36];
        p->adwRegVal[1] = 0;
        return 0;
    }
    /* Command 4 in mode (5, LBIC) clears the chip ID that the ID read finds at register 0x88. */
    if (write == 4 && opt == CFG_BFLASH_READ && acc == CMD_LBIC) {
        reg[0x88] = 0xFF;
        return 0;
    }
    if (acc == CMD_LBIC && (opt == CFG_WRITE || opt == CFG_ERASE || opt == CFG_BFLASH_READ || opt == CFG_CFLASH_READ)) {
        if (write && opt == CFG_ERASE)
            for (i = 0; i < (p->adwRegVal[0] ? p->adwRegVal[0] : sizeof mtp); i++)
                mtp[(p->adwRegVal[0] ? a + i : i) & 1023] = 0;
        else
            for (i = 0; i < p->adwRegVal[0]; i++)
                if (write) mtp[(a + i) & 1023] = p->adwRegVal[i + 1];
                else p->adwRegVal[i + 1] = mtp[(a + i) & 1023];
    } else
        for (i = 0; i < p->byRegisterNum; i++)
            if (write) reg[p->adwRegAdd[i] & 255] = p->adwRegVal[i];
            else p->adwRegVal[i] = reg[p->adwRegAdd[i] & 255];
    return 0;
}

API(int) DLL_GPLB32CmdPassThrough(unsigned char byWriteData, S_PreReg *psPreReg) { return PassThrough(byWriteData, psPreReg); }
API(int) DLL_FT8215CmdPassThrough(unsigned char byWriteData, S_PreReg *psPreReg) { return PassThrough(byWriteData, psPreReg); }

/* Reads dwDataCnt register bytes from dwStartAddr, e.g. the 36-byte status block at 64. */
API(int) DLL_GPLB32DownloaderGetNandID(const wchar_t *sn, unsigned int dwStartAddr, S_ByteArrayDef *buf, unsigned int dwDataCnt)
{
    for (unsigned int i = 0; i < dwDataCnt; i++)
        buf->byStatusBuf[i] = reg[(dwStartAddr + i) & 255];
    return 0;
}
