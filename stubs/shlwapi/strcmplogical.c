/*
 * Stand-in for StrCmpLogicalW of the Windows shell library shlwapi.dll, which can't be had here.
 * Built as libshlwapi.so beside the library, where Mono finds it for DllImport("shlwapi.dll").
 *
 * A small working replacement: it compares two UTF-16 strings without regard to case (of the
 * letters A to Z), and a run of digits in both strings as one number, so that "IMG_2" comes before
 * "IMG_10". It returns -1, 0 or 1. It does not follow the sort order of a locale for the other
 * characters: they compare by their UTF-16 code.
 */
#include <stddef.h>
#include <stdint.h>

typedef uint16_t wchar16;

static int is_digit(wchar16 c)
{
    return c >= '0' && c <= '9';
}

static wchar16 fold(wchar16 c)
{
    return c >= 'A' && c <= 'Z' ? (wchar16)(c - 'A' + 'a') : c;
}

/* compares the runs of digits at *a and *b as numbers and moves both past them */
static int compare_number(const wchar16 **a, const wchar16 **b)
{
    const wchar16 *x = *a, *y = *b;
    size_t nx, ny;
    while (*x == '0' && is_digit(x[1]))
        x++;
    while (*y == '0' && is_digit(y[1]))
        y++;
    for (nx = 0; is_digit(x[nx]); nx++)
        ;
    for (ny = 0; is_digit(y[ny]); ny++)
        ;
    *a = x + nx;
    *b = y + ny;
    if (nx != ny)
        return nx < ny ? -1 : 1;
    for (size_t i = 0; i < nx; i++)
        if (x[i] != y[i])
            return x[i] < y[i] ? -1 : 1;
    return 0;
}

__attribute__((visibility("default"))) int StrCmpLogicalW(const wchar16 *a, const wchar16 *b)
{
    static const wchar16 empty[1] = {0};
    if (!a)
        a = empty;
    if (!b)
        b = empty;
    while (*a && *b) {
        if (is_digit(*a) && is_digit(*b)) {
            int c = compare_number(&a, &b);
            if (c)
                return c;
            continue;
        }
        wchar16 x = fold(*a), y = fold(*b);
        if (x != y)
            return x < y ? -1 : 1;
        a++;
        b++;
    }
    return *a ? 1 : *b ? -1 : 0;
}
