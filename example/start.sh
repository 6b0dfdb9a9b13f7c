#!/usr/bin/env bash
# Starts the stand-in news server, then the example with http_proxy pointing at it, and stops the
# server when the example ends. Usage: bash example/start.sh [page URI, e.g. /ArchivePage.xaml]
set -e
cd "$(dirname "$0")/.."
port="${PORT:-8080}"
dotnet build stubs/FeedServer/FeedServer.csproj -nologo -v q > /dev/null
dotnet build example/example.csproj -nologo -v q > /dev/null
dotnet stubs/FeedServer/bin/Debug/net10.0/FeedServer.dll "$port" > /dev/null &
server=$!
trap 'kill $server' EXIT
for i in $(seq 50); do
    (echo > "/dev/tcp/127.0.0.1/$port") 2> /dev/null && break
    sleep 0.2
done
http_proxy="http://127.0.0.1:$port" dotnet example/bin/Debug/net10.0/example.dll "$@"
