#!/usr/bin/env bash
# The README's test command: builds the solution, then runs the tests under Mono with the
# stand-ins up.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build PelsaRix.sln -nologo -v q
bash stubs/standins.sh dotnet test tests/PelsaRix.Tests --no-build
