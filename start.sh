#!/usr/bin/env bash
# Builds, starts the SQL Server stand-in and the program; the stand-in stops when the program ends.
# Without a display the program runs on a 240x320 Xvfb screen at :99.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo
(cd stubs/SqlServer/bin/Debug/net48 && exec mono SqlServer.exe) & server=$!
trap 'kill $server ${xvfb:-}' EXIT
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 -screen 0 240x320x24 & xvfb=$!
    export DISPLAY=:99
fi
until (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 0.2; done
cd src/bin/Debug/net48
MONO_IOMAP=all mono DopravaBaliky.exe
