#!/usr/bin/env bash
# Starts SignalMock3.exe with the stand-ins: the broker sites, the version server (answering 0.0.1) and the
# browser engine.
set -e
cd "$(dirname "$0")/.."
bash stubs/brokers/setup.sh
pgrep -f "stubs/version/server.py 18080" > /dev/null || (nohup python3 stubs/version/server.py 18080 0.0.1 > /dev/null 2>&1 &)
ini="${XDG_CONFIG_HOME:-$HOME/.config}/FxAgent/setting.ini"
mkdir -p "$(dirname "$ini")"
url=http://127.0.0.1:18080/wordpress/fxagentcheck.php
if ! grep -q "^VERSIONURL=" "$ini" 2> /dev/null; then
    if grep -q '^\[setting\]' "$ini" 2> /dev/null; then sed -i "/^\[setting\]/a VERSIONURL=$url" "$ini"; else printf '[setting]\nVERSIONURL=%s\n' $url >> "$ini"; fi
fi
dotnet build SignalMock3.sln -nologo -v q
# The engine goes next to the exe with its package dlls (newer than the program's own copies of the shared ones).
cp stubs/mono-webkit/bin/Debug/net48/*.dll SignalMock3/bin/Debug/net48/
export MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all
cd SignalMock3/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then mono SignalMock3.exe; else xvfb-run -a -s "-screen 0 1280x1024x24" mono SignalMock3.exe; fi
