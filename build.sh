#!/usr/bin/env bash
# ./build.sh          builds the solution into bin/
# ./build.sh test     builds, then runs the xunit tests under Mono (inside xvfb-run when there is
#                     no display) in a fresh working folder, and prints "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)

build() {
    dotnet build QualaRix.sln -nologo -v q -clp:ErrorsOnly
}

run_tests() {
    local runner
    runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
    local work
    work=$(mktemp -d)
    # The code's Windows paths (C:\..., ScreenShot\snadb.exe) are plain file names here, so they
    # land in the working folder; ADBCommand starts adb in "C:\", which must exist.
    mkdir -p "$work/C:\\"
    local xml="$work/results.xml"
    local wrap=()
    if [ -z "${DISPLAY:-}" ]; then wrap=(xvfb-run -a); fi
    set +e
    (cd "$work" && "${wrap[@]}" mono "$runner" "$root/bin/QualaRix.Tests.dll" -noappdomain -parallel none -xml "$xml")
    local rc=$?
    set -e
    python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    total, failed = int(a.get("total")), int(a.get("failed")) + int(a.get("errors", 0))
    skipped = int(a.get("skipped"))
except Exception:
    total, failed, skipped = 0, 1, 0
print(f"{total - failed - skipped} passed, {failed} failed" + (f", {skipped} skipped" if skipped else ""))
PY
    return $rc
}

case "${1:-build}" in
    build) build ;;
    test) build; run_tests ;;
    *) echo "usage: $0 [build|test]" >&2; exit 2 ;;
esac
