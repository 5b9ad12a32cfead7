/*
 * Stand-in for GenerateCID of the licence maker's crypto library
 * (LicitManCrypto.dll), which cannot be had here. It returns an ID computed
 * from this machine's host name, in a static buffer, instead of the maker's
 * computer ID. Mono finds it as stubs/bin/libLicitManCrypto.so through LD_LIBRARY_PATH.
 */
#include <stdio.h>
#include <unistd.h>

const char *GenerateCID(void)
{
  static char cid[32];
  char host[256] = "";
  unsigned long hash = 5381;
  const char *p;

  gethostname(host, sizeof host - 1);
  for (p = host; *p != '\0'; p++)
    hash = hash * 33 + (unsigned char)*p;
  snprintf(cid, sizeof cid, "CID%016lX", hash);
  return cid;
}
