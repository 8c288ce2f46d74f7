#!/usr/bin/env bash
# Stand-in for the release packer: pack.sh LAUNCHER_EXE DIR OUT_EXE [--encrypt]
# Zips the files under DIR, appends the archive (AES-256-CTR encrypted with --encrypt) to a copy of the
# launcher, then the trailer Program.cs reads: the archive's length (8 bytes) and the marker (4 bytes), little-endian.
set -euo pipefail
launcher=$(realpath "$1"); dir=$2; out=$(realpath -m "$3"); encrypt=${4:-}
work=$(mktemp -d); trap 'rm -rf "$work"' EXIT
(cd "$dir" && zip -qr "$work/app.zip" .)
marker=1515734611
if [ "$encrypt" = --encrypt ]; then
    key=$(printf 'Voxa Pixel' | sha256sum | cut -d' ' -f1)
    openssl enc -aes-256-ctr -K "$key" -iv 00000000000000000000000000000000 -in "$work/app.zip" -out "$work/app.bin"
    mv "$work/app.bin" "$work/app.zip"
    marker=1448629059
fi
le() { # $1 as $2 bytes, little-endian
    local v=$1 i
    for ((i = 0; i < $2; i++)); do printf "\\$(printf %03o $((v & 255)))"; v=$((v >> 8)); done
}
{ cat "$launcher" "$work/app.zip"; le "$(stat -c %s "$work/app.zip")" 8; le "$marker" 4; } > "$out"
