#!/usr/bin/env bash
# Installs and starts MariaDB (schema loaded afresh) and the SMTP server, then builds and runs the tests.
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
bash "$top/scripts/services.sh" --fresh
cd "$top"
dotnet test Allelor.slnx
