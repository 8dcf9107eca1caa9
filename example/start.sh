#!/usr/bin/env bash
# The start with the game's server: builds the game and the server stand-in, starts the stand-in
# on a loopback port (GAME_SERVER_PORT, else a free one), runs the game pointed at it
# (GAME_SERVER_URL) with the given arguments (the data folder), and stops the stand-in when the
# game ends. The screen is on standard output; the server's request lines go to standard error,
# marked "server: ", with the game's Debug logs. The stand-in keeps its players in the file
# GAME_SERVER_STORE, else game-server.json beside the data folder, so data folders started one
# after the other against the same file are ranked together. With GAME_SERVER_URL already set, no
# stand-in is started and the game uses that address.
# Usage: example/start.sh [data folder]
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/example" -nologo -v q >&2
if [ -z "${GAME_SERVER_URL:-}" ]; then
    dotnet build "$root/stubs/GameServer" -nologo -v q >&2
    data=${1:-${XDG_DATA_HOME:-$HOME/.local/share}/com.example.storygame}
    export GAME_SERVER_STORE=${GAME_SERVER_STORE:-$(dirname "$data")/game-server.json}
    mkdir -p "$(dirname "$GAME_SERVER_STORE")"
    fifo=$(mktemp -u)
    mkfifo "$fifo"
    dotnet "$root/stubs/GameServer/bin/Debug/net10.0/GameServer.dll" >"$fifo" &
    server=$!
    trap 'kill $server 2>/dev/null; wait 2>/dev/null || true' EXIT
    exec 3<"$fifo"
    rm -f "$fifo"
    read -r first <&3
    GAME_SERVER_URL=${first#listening }
    export GAME_SERVER_URL=${GAME_SERVER_URL%/}
    sed -u 's/^/server: /' <&3 >&2 &
    exec 3<&-
fi
dotnet "$root/example/bin/Debug/net10.0/StoryGame.dll" "$@"
