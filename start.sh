#!/usr/bin/env bash
# Starts the processor stand-in (stubs/Device, at 127.0.0.2 unless --address says otherwise) and the
# app through the launcher on a phone display, or a tablet display with --tablet. Other options go to
# the processor stand-in; its packet log goes to $DEVICE_LOG (default /tmp/device.log). Typed lines
# go to the app.
set -euo pipefail
cd "$(dirname "$0")"
out=bin/Debug/net48
launcher=(); device=()
while [ $# -gt 0 ]; do
  if [ "$1" = --tablet ]; then launcher+=(--tablet); else device+=("$1"); fi
  shift
done
if [ ! -f stubs/Launcher/$out/Launcher.exe ] || [ ! -f stubs/Device/$out/Device.exe ]; then
  dotnet build stubs/Launcher/Launcher.csproj -nologo -v q >&2
  dotnet build stubs/Device/Device.csproj -nologo -v q >&2
fi
log=${DEVICE_LOG:-/tmp/device.log}
coproc DEVICE { exec mono stubs/Device/$out/Device.exe "${device[@]}" > "$log" 2>&1; }
for _ in $(seq 50); do grep -q '^ready' "$log" 2>/dev/null && break; sleep 0.1; done
grep -v '^ready' "$log" | head -n 5 >&2
mono stubs/Launcher/$out/Launcher.exe "${launcher[@]}"
echo quit >&"${DEVICE[1]}"
wait
