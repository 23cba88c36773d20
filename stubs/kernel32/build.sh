#!/bin/sh
# Builds the kernel32 stand-in with gcc into /usr/local/lib/libkernel32.so and maps kernel32 to it in ~/.mono/config
# (Mono's own /etc/mono/config sends kernel32.dll to its internal symbols, and "Kernel32" would be probed as
# libKernel32.so). Run once per machine, before running programs or tests; .ci/run calls it.
set -e
lib=/usr/local/lib/libkernel32.so
config="${HOME:-/root}/.mono/config"
gcc -shared -fPIC -O2 -Wall -o "$lib" "$(dirname "$0")/kernel32.c" -lpthread
mkdir -p "$(dirname "$config")"
[ -f "$config" ] || printf '<configuration>\n</configuration>\n' > "$config"
grep -q "$lib" "$config" || sed -i "s|</configuration>|  <dllmap dll=\"i:kernel32.dll\" target=\"$lib\" os=\"!windows\" />\n  <dllmap dll=\"i:kernel32\" target=\"$lib\" os=\"!windows\" />\n</configuration>|" "$config"
