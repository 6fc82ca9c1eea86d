#!/usr/bin/env bash
# Builds every part that builds here and runs all the tests; exits non-zero when any of them fails.
set -u
cd "$(dirname "$0")"
status=0
dotnet build examples/GeneralControlsExample || status=1
dotnet test tests/NotePad.Avalonia.Tests || status=1
dotnet build tests/WinForms.Tests || status=1
xvfb-run -a mono tests/WinForms.Tests/bin/Debug/net48/xunit.console.exe tests/WinForms.Tests/bin/Debug/net48/WinForms.Tests.dll -parallel none || status=1
exit $status
