#!/usr/bin/env bash
# Builds and serves the site on http://127.0.0.1:8080 until stopped; given a command, runs it once the site answers.
set -e
cd "$(dirname "$0")"
dotnet build src/MatchDayLive.csproj
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
nginx -c "$PWD/nginx.conf" &
trap 'kill $(jobs -p)' EXIT
trap exit INT TERM
if [ $# = 0 ]; then wait; fi
for i in $(seq 120); do curl -sf -o /dev/null 127.0.0.1:8080 && break; sleep 1; done
"$@"
