/* Stand-in for the script of the browser page that loads the WebGL build (a host these machines lack): the build's
   [DllImport("__Internal")] CheckURL() answers the page's address, which WebPage.cs sets in page_url. The build
   makes libwebpage.so from this file with gcc. */
#include <stdlib.h>
#include <string.h>

const char *page_url = "";

/* The caller's marshaller frees the answer. */
char *CheckURL(void) { return strdup(page_url); }
