#!/usr/bin/env bash
# ./start.sh   builds if needed, starts the stand-in phone (a copy of stubs/phone/sample) and the
#              web stand-in (a copy of stubs/web/data), then QualaRix.exe under Mono, on the
#              caller's DISPLAY or in xvfb-run, in bin/. The program reaches the web through
#              http_proxy.
# Environment: QUALARIX_RUN (folder of the phone and web copies, default ./run), PHONE_PORT is fixed at 6100 by the
# program, WEB_PORT (default 8090). Extra arguments go to QualaRix.exe (e.g. an .apk to install).
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
[ -f bin/QualaRix.exe ] || ./build.sh
run=${QUALARIX_RUN:-$root/run}
web_port=${WEB_PORT:-8090}
mkdir -p "$run"
[ -d "$run/phone" ] || cp -r stubs/phone/sample "$run/phone"
[ -d "$run/web" ] || cp -r stubs/web/data "$run/web"
# The program runs in bin/, as on Windows in its own folder (it starts update.exe from there);
# its Windows paths are file names in that working folder; adb starts in "C:\".
work="$root/bin"
mkdir -p "$work/C:\\"
# The default download folder (D:\Zalronia\app, or C:\Zalronia\app without a D: drive) means
# nothing here: the first start gets settings whose download folder is in the run folder (the
# settings dialog changes it).
data="$work/C:\\Users\\Public\\Documents\\QualaRix\\QualaRix\\XmlData\\"
if [ ! -e "${data}QualaRix.Model.Service.SettingsInfo.xml" ]; then
    mkdir -p "$data" "$run/Downloads"
    cat > "${data}QualaRix.Model.Service.SettingsInfo.xml" <<XML
<?xml version="1.0"?>
<ArrayOfSettingsInfo xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">
  <SettingsInfo><SequenceNumber>10001</SequenceNumber><IsRom>true</IsRom><IsCloseApp>false</IsCloseApp><IsStartSelf>true</IsStartSelf><IsRelativeApk>true</IsRelativeApk><FileSavePath>$run/Downloads</FileSavePath><IsFirstStart>false</IsFirstStart><IsSideWindows>false</IsSideWindows><StartSideWindows>false</StartSideWindows></SettingsInfo>
</ArrayOfSettingsInfo>
XML
    echo 10001 > "${data}Sequence.dat"
fi
export QUALARIX_PHONE="$run/phone" QUALARIX_WEB="$run/web"
export http_proxy="http://127.0.0.1:$web_port"
mono bin/snadb.exe serve > "$run/phone.log" 2>&1 &
phone_pid=$!
mono bin/webstub.exe "$web_port" > "$run/web.log" 2>&1 &
web_pid=$!
trap 'kill $phone_pid $web_pid 2>/dev/null || true' EXIT
cd "$work"
if [ -n "${DISPLAY:-}" ]; then
    mono "$root/bin/QualaRix.exe" "$@"
else
    xvfb-run -a mono "$root/bin/QualaRix.exe" "$@"
fi
