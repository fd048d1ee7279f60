#!/usr/bin/env bash
# Starts the background program (NorbeVex.BackgroundHost: billing scheduler, data backup, notification
# queues, workflow batch and tracking) in the background, after the SQL Server stand-in on 1433 when
# nothing listens there. Logs: /tmp/norbevex-background.log (exceptions), /tmp/norbevex-background-trace.log
# (traces), /tmp/norbevex-background-out.log (console). A second start stops the first. MONO_IOMAP:
# the backup engine joins its file names with a backslash.
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$root/NorbeVex.BackgroundHost/NorbeVex.BackgroundHost.csproj" -nologo -v q >/dev/null
"$root/stubs/SqlServer/start.sh"
pidfile=/tmp/norbevex-background.pid
if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null || true; fi
cd "$root/NorbeVex.BackgroundHost/bin/Debug/net48"
MONO_IOMAP=all nohup mono NorbeVex.BackgroundHost.exe >/tmp/norbevex-background-out.log 2>&1 &
echo $! > "$pidfile"
echo "Background engines: pid $!, logs /tmp/norbevex-background*.log"
