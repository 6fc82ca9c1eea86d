#!/usr/bin/env bash
# Builds every part that builds here and runs all the tests; exits non-zero when any of them fails.
set -u
cd "$(dirname "$0")"
status=0
dotnet build examples/GeneralControlsExample || status=1
dotnet test tests/NotePad.Avalonia.Tests || status=1
dotnet build tests/WinForms.Tests || status=1
# Xvfb's own messages go to stderr, and -ac lets the tests in even where the server's cookie could not be written.
# A run that still finds no X server (seen once in CI: "Could not open display") gets one more on a new server.
log=$(mktemp)
winforms() {
	xvfb-run -a -e /dev/stderr -s "-ac -screen 0 1280x1024x24" mono tests/WinForms.Tests/bin/Debug/net48/xunit.console.exe tests/WinForms.Tests/bin/Debug/net48/WinForms.Tests.dll -parallel none 2>&1 | tee "$log"
	return ${PIPESTATUS[0]}
}
winforms || { grep -q "Could not open display" "$log" && winforms; } || status=1
rm -f "$log"
exit $status
