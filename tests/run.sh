#!/usr/bin/env bash
# Builds everything and runs the tests from their own build folder (FrmWebBrowser loads the plug-ins
# from Application.StartupPath), with the browser-engine and broker stand-ins in place.
set -u
cd "$(dirname "$0")/.."
bash stubs/brokers/setup.sh || exit 1
dotnet build SignalMock3.sln -nologo -v q || exit 1
out=tests/SignalMock3.Tests/bin/Debug/net48
export MONO_BROWSER_ENGINE=webkit MONO_PATH=$PWD/stubs/mono-webkit/bin/Debug/net48 MONO_IOMAP=all
export HOME=$(mktemp -d)
(cd $out && xvfb-run -a -s "-screen 0 1280x1024x24" mono SignalMock3.Tests.exe -noColor) | tee /tmp/signalmock3-tests.log
rc=${PIPESTATUS[0]}
pkill -f stubs/version/server.py
total=$(grep -oE 'Total: [0-9]+' /tmp/signalmock3-tests.log | tail -1 | grep -oE '[0-9]+')
failed=$(grep -oE 'Failed: [0-9]+' /tmp/signalmock3-tests.log | tail -1 | grep -oE '[0-9]+')
errors=$(grep -oE 'Errors: [0-9]+' /tmp/signalmock3-tests.log | tail -1 | grep -oE '[0-9]+')
fatal=$(grep -c 'FATAL ERROR' /tmp/signalmock3-tests.log)
echo "$(( ${total:-0} - ${failed:-0} )) passed, $(( ${failed:-0} + ${errors:-0} + fatal )) failed"
[ -n "$total" ] && [ "$total" -gt 0 ] || rc=1
exit $rc
