#!/usr/bin/env bash
# The start: builds the launcher, the game stand-in and the user32 stand-in, packs the game into the
# launcher as a release would (stubs/bin/VoxaPixel_Launcher.exe), and runs it with this script's arguments.
set -euo pipefail
stubs=$(cd "$(dirname "$0")" && pwd)
gcc -shared -fPIC -o "$stubs/libuser32.so" "$stubs/user32.c"
dotnet build -nologo -v q "$stubs/../src" >&2
dotnet build -nologo -v q "$stubs/VoxaPixel" >&2
launcher=$stubs/../src/bin/Debug/net48/VoxaPixel_Launcher.exe game=$stubs/VoxaPixel/bin/Debug/net48
out=$stubs/bin/VoxaPixel_Launcher.exe
mkdir -p "$stubs/bin"
if [ ! "$out" -nt "$launcher" ] || [ ! "$out" -nt "$game/VoxaPixel.exe" ]; then "$stubs/pack.sh" "$launcher" "$game" "$out"; fi
export LD_LIBRARY_PATH=$stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
if [ -z "${DISPLAY:-}" ]; then exec xvfb-run -a mono "$out" "$@"; fi
exec mono "$out" "$@"
