#!/usr/bin/env bash
# Starts the app in the phone host, with the weather stand-in on 127.0.0.1 (WEATHER_PORT,
# 8089 by default) and the GPS fix at PHONE_GPS ("LAT,LON" or "off"; Prague by default).
# Commands are read from standard input, one a line; isolated storage is ./isostore:
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/PhoneHost -nologo -v q >&2
dotnet build stubs/WeatherServer -nologo -v q >&2
port=${WEATHER_PORT:-8089}
mono stubs/WeatherServer/bin/Debug/net48/WeatherServer.exe "$port" >&2 &
trap 'kill $! 2>/dev/null' EXIT
for _ in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
http_proxy="http://127.0.0.1:$port" PHONE_GPS="${PHONE_GPS:-50.08,14.42}" mono stubs/PhoneHost/bin/Debug/net48/PhoneHost.exe
