#!/usr/bin/env bash
# Starts Brirolin: the backend and the set-top box stand-ins in the background, then the host
# with the app in the foreground (type `screen`, `tap <id>`, ... on standard input).
# Brand: ./start.sh --brand Ralsatix (default Cynotix). Ports and paths come from the settings
# below; all on 127.0.0.1.
set -euo pipefail
cd "$(dirname "$0")"
BRAND=Cynotix
[ "${1:-}" = "--brand" ] && BRAND="$2"
export BRIROLIN_BACKEND_PORT="${BRIROLIN_BACKEND_PORT:-5080}"
export BRIROLIN_BACKEND_HTTPS_PORT="${BRIROLIN_BACKEND_HTTPS_PORT:-5443}"
export BRIROLIN_SSDP_PORT="${BRIROLIN_SSDP_PORT:-19000}"
export BRIROLIN_DATA="${BRIROLIN_DATA:-$HOME/.local/share/brirolin-$BRAND}"
# The backend's sign-in and remote-record state, beside the app's data folder.
export BRIROLIN_BACKEND_STATE="${BRIROLIN_BACKEND_STATE:-${BRIROLIN_DATA%/}-backend.json}"
RUN_DIR="$(mktemp -d)"
export BRIROLIN_BACKEND_CERT="$RUN_DIR/backend-cert.pem"
if [ "$BRAND" = Ralsatix ]; then
    export BRIROLIN_STB_URN="${BRIROLIN_STB_URN:-urn:rc-ralsatix-ie:service:ralsatixrc:2}"
fi

dotnet build Brirolin.sln -v q -nologo >/dev/null
dotnet build 001_Brirolin/src/Droid/Brirolin.Droid.csproj -v q -nologo -p:Brand="$BRAND" \
    -o "$RUN_DIR/app" >/dev/null
export BRIROLIN_APP="$RUN_DIR/app/Brirolin.Droid.dll"

dotnet stubs/Backend/bin/Debug/net10.0/Brirolin.Backend.dll >"$RUN_DIR/backend.log" 2>&1 &
BACKEND=$!
dotnet stubs/SetTopBox/bin/Debug/net10.0/SetTopBox.dll >"$RUN_DIR/settopbox.log" 2>&1 &
BOX=$!
trap 'kill $BACKEND $BOX 2>/dev/null; echo "logs: $RUN_DIR" >&2' EXIT
for _ in $(seq 100); do [ -s "$BRIROLIN_BACKEND_CERT" ] && break; sleep 0.2; done

dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll
