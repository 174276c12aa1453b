#!/bin/sh
# Stand-in for the native engine library: checks that the built library exports every entry point
# that the wrapper layer (002_Vuforia/src) imports from "VuforiaEngine" (the function name, or the
# EntryPoint= given), less the dead ones listed below. Lists the missing ones and fails if there are any.
# Usage: check-exports.sh [path/to/libVuforiaEngine.so]   (build it first: dotnet build this folder)
here=$(cd "$(dirname "$0")" && pwd)
src="$here/../../002_Vuforia/src"
lib=${1:-$here/obj/libVuforiaEngine.so}
[ -f "$lib" ] || { echo "no library at $lib: run dotnet build $here/VuforiaEngine.csproj" >&2; exit 1; }

imports=$(find "$src" -name '*.cs' -print0 | xargs -0 cat | perl -0777 -ne '
    s{^\s*//.*$}{}mg;                                              # drop comment lines
    my %lib = map { $_ => 1 } /const\s+string\s+(\w+)\s*=\s*"VuforiaEngine"/g;
    while (/\[DllImport\(\s*("VuforiaEngine"|\w+)([^\]]*)\]\s*(?:\[[^\]]*\]\s*)*[\w\s.<>]*?\bextern\b[^;(]*?(\w+)\s*\(/g) {
        my ($name, $rest, $function) = ($1, $2, $3);
        next unless $name eq "\"VuforiaEngine\"" || $lib{$name};
        print((($rest =~ /EntryPoint\s*=\s*"(\w+)"/) ? $1 : $function), "\n");
    }' | sort -u)
# Imports that no code calls (dead): the stand-in leaves them out; a caller appearing means exporting it.
dead="cs3DTilesCreateFromCloudConfig csAttributeGetName csAttributeListGetElement csAttributeListGetSize
csMeshCreateFromRawFile csPointCloudCreateFromRawFile csSamplerGetMagFilter"
exports="${TMPDIR:-/tmp}/vu-exports.$$"
{ nm -D --defined-only "$lib" | awk '{ print $3 }'; printf '%s\n' $dead; } | sort -u > "$exports"
missing=$(printf '%s\n' "$imports" | comm -23 - "$exports")
rm -f "$exports"
for name in $dead; do
    grep -rqw --include='*.cs' "$name" "$here/../../003_Vuforia" "$here/../../001_part" && missing="$missing $name(now called)"
done

echo "$(printf '%s\n' "$imports" | grep -c .) entry points imported from VuforiaEngine"
if [ -n "$missing" ]; then
    echo "missing from $lib:"
    printf '  %s\n' $missing
    exit 1
fi
echo "all exported"
