#!/usr/bin/env bash
# Starts the app on the phone stand-in, with the server stand-in on loopback. The phone reads its commands
# from standard input; its arguments (--offline) go to the phone.
set -e
cd "$(dirname "$0")"
dotnet build ObdeTra.slnx -nologo -v q -clp:"ErrorsOnly;NoSummary" >&2
port=${NORVATIA_PORT:-5080}
dotnet stubs/NorvaTiaServer/bin/Debug/net10.0/NorvaTiaServer.dll --urls "http://127.0.0.1:$port" > stubs/NorvaTiaServer/bin/server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
NORVATIA_API_URL="http://127.0.0.1:$port/" dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll "$@" 2>> stubs/Phone/bin/phone.log
