#!/bin/sh
# Builds the native IO layer stand-in (iolayer.c) as libIxvalia.Pni.IO.Unmanaged.dll.so, a name .NET probes on Linux
# for "Ixvalia.Pni.IO.Unmanaged.dll". Usage: stubs/IOLayer/build.sh <outdir>  (the folder of the server's assemblies)
set -e
out="${1:?usage: $0 <output folder>}"
mkdir -p "$out"
gcc -O2 -Wall -shared -fPIC -o "$out/libIxvalia.Pni.IO.Unmanaged.dll.so" "$(dirname "$0")/iolayer.c" -lpthread
