#!/usr/bin/env bash
# Builds the native stand-ins into stubs/bin. Mono finds them there through LD_LIBRARY_PATH, and
# reaches the kernel32 one through stubs/bin/mono.config (MONO_CONFIG), /etc/mono/config plus one line.
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/bin"
gcc -shared -fPIC -O2 -o "$here/bin/libISPrefs.so" "$here/ISPrefs.c"
gcc -shared -fPIC -O2 -o "$here/bin/libadvapi32.so" "$here/advapi32.c"
gcc -shared -fPIC -O2 -o "$here/bin/libkernel32.so" "$here/kernel32.c"
sed "s#<dllmap dll=\"i:kernel32.dll\">#&\n\t\t<dllentry dll=\"$here/bin/libkernel32.so\" name=\"LocalFree\" target=\"LocalFree\"/>#" /etc/mono/config > "$here/bin/mono.config"
