#!/usr/bin/env bash
# The README's test command: builds the solution and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build PelsaRix.sln
export MONO_IOMAP=all
export XDG_CONFIG_HOME="$(mktemp -d)"
dotnet test tests/PelsaRix.Tests --no-build
