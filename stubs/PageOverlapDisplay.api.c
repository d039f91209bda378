/*
 * Stand-in for the viewer's native plug-in PageOverlapDisplay.api (the real one lives inside the
 * PDF viewer program, which can't be had here). Only the two exports MainForm calls.
 * Built as libPageOverlapDisplay.api.so, the name Mono looks for.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <qpdf/qpdf-c.h>

static int IgnoreXError(Display *display, XErrorEvent *error)
{
    return 0;
}

/* Asks the viewer to redraw the document's view: here the document is the viewer window's X id,
 * so a repaint request (an Expose) is sent to that window. A zero or stale handle does nothing. */
void AcroViewRedraw(void *doc)
{
    Display *display;
    int (*oldHandler)(Display *, XErrorEvent *);

    if (doc == NULL || (display = XOpenDisplay(NULL)) == NULL) {
        return;
    }
    oldHandler = XSetErrorHandler(IgnoreXError);
    XClearArea(display, (Window)doc, 0, 0, 0, 0, True);
    XSync(display, False);
    XSetErrorHandler(oldHandler);
    XCloseDisplay(display);
}

/* Page count of the PDF at szPath (UTF-16, as CharSet.Unicode passes it); 0 when it can't be read. */
int AcroDocGetPageNum(const uint16_t *szPath)
{
    size_t units = 0;
    while (szPath[units] != 0) {
        units++;
    }

    /* UTF-16 to the file system's UTF-8 */
    size_t inLeft = units * 2, outLeft = units * 3 + 1;
    char *in = (char *)szPath, *path = calloc(outLeft, 1), *out = path;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    size_t converted = iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);

    int pages = 0;
    if (converted != (size_t)-1) {
        qpdf_data qpdf = qpdf_init();
        qpdf_silence_errors(qpdf);
        qpdf_set_suppress_warnings(qpdf, QPDF_TRUE);
        if ((qpdf_read(qpdf, path, NULL) & QPDF_ERRORS) == 0) {
            pages = qpdf_get_num_pages(qpdf);
            if (pages < 0) {
                pages = 0;
            }
        }
        qpdf_cleanup(&qpdf);
    }
    free(path);
    return pages;
}
