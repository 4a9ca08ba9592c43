#!/usr/bin/env bash
# Starts the stand-ins on 127.0.0.1, runs the given command with the settings that point the add-in
# at them, then stops them: the vendor's web service (stubs/VendorServer, built beforehand) and S3
# (moto's server, filled by s3-fill.py with the files the add-in downloads).
# STANDIN_DIR keeps the profile (XDG_CONFIG_HOME) and the service's log across runs; unset, a fresh
# folder is used and removed at the end.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
if [ -n "${STANDIN_DIR:-}" ]; then work="$STANDIN_DIR"; keep=1; else work="$(mktemp -d)"; keep=0; fi
export PELSARIX_SERVER="http://127.0.0.1:${VENDOR_PORT:-5080}"
export AWS_ENDPOINT_URL_S3="http://127.0.0.1:${S3_PORT:-5081}"
export AWS_ACCESS_KEY_ID=standin AWS_SECRET_ACCESS_KEY=standin AWS_DEFAULT_REGION=us-east-2
export VENDOR_LOG="$work/vendor.log"
export MONO_IOMAP=all
export XDG_CONFIG_HOME="$work/config" XDG_TEMPLATES_DIR="$work/Templates"
mkdir -p "$XDG_CONFIG_HOME" "$XDG_TEMPLATES_DIR"
pids=()
stop() {
    kill "${pids[@]}" 2>/dev/null || true
    wait 2>/dev/null || true
    if [ "$keep" = 0 ]; then rm -rf "$work"; fi
}
trap stop EXIT
dotnet "$here/VendorServer/bin/Debug/net10.0/VendorServer.dll" --urls "$PELSARIX_SERVER" >"$work/vendor.out" 2>&1 &
pids+=($!)
moto_server -H 127.0.0.1 -p "${S3_PORT:-5081}" >"$work/moto.out" 2>&1 &
pids+=($!)
for url in "$PELSARIX_SERVER/plugin/exceed.png" "$AWS_ENDPOINT_URL_S3"; do
    for _ in $(seq 60); do curl -sf -o /dev/null "$url" && break; sleep 0.5; done
    curl -sf -o /dev/null "$url" || { cat "$work"/*.out; echo "stand-in at $url did not start" >&2; exit 1; }
done
python3 "$here/s3-fill.py" "$here/VendorServer/data"
"$@"
