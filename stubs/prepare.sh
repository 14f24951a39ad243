#!/usr/bin/env bash
# Prepares a try-out install of the librarian in DIR, as the Windows installer would, and starts
# the dealer portal stand-in for it on 127.0.0.1:PORT.
#   stubs/prepare.sh DIR [PORT]     (after `dotnet build BRILARIA.slnx`)
# DIR/registry            Mono's registry (MONO_REGISTRY_PATH): BinPath -> DIR/E20-II/XBF/CODE
# DIR/E20-II/...          the install: settings pointing at the stand-in, tools.xml with two tools
# DIR/portal              the sample site (stubs/portal-site) with PORT in its addresses
set -euo pipefail
dir=$(realpath -m "${1:?usage: stubs/prepare.sh DIR [PORT]}")
port=${2:-8765}
repo=$(cd "$(dirname "$0")/.." && pwd)

mkdir -p "$dir/registry/LocalMachine/software/carrier/xbf11" "$dir/E20-II/XBF/CODE" \
         "$dir/E20-II/ENVIRO/Library/Configuration"
cat > "$dir/registry/LocalMachine/software/carrier/xbf11/values.xml" <<XML
<values><value name="BinPath" type="string">$dir/E20-II/XBF/CODE</value></values>
XML
sed -e "s#https://dealerportal.example#http://127.0.0.1:$port#" -e "s#files.dealerportal.example#127.0.0.1:$port#" \
    "$repo/LibrarianService/Configuration/LibrarianConfigurations.xml" \
    > "$dir/E20-II/ENVIRO/Library/Configuration/LibrarianConfigurations.xml"
cat > "$dir/E20-II/XBF/CODE/tools.xml" <<XML
<XBF110>
<Tools>
<Tool><Pdsg>RTU01</Pdsg><Version>1.0</Version><Installed>True</Installed></Tool>
<Tool><Pdsg>AHU02</Pdsg><Version>3.0</Version><Installed>True</Installed></Tool>
</Tools>
</XBF110>
XML

rm -rf "$dir/portal"
cp -r "$repo/stubs/portal-site" "$dir/portal"
grep -rl "127.0.0.1:8765" "$dir/portal" | xargs -r sed -i "s#127.0.0.1:8765#127.0.0.1:$port#g"
if [ -f "$dir/portal.pid" ] && kill -0 "$(cat "$dir/portal.pid")" 2>/dev/null; then
  kill "$(cat "$dir/portal.pid")"
fi
mono "$repo/stubs/DealerPortal/bin/Debug/DealerPortal.exe" "$port" "$dir/portal" dealer s3cret > "$dir/portal.log" 2>&1 &
echo $! > "$dir/portal.pid"
echo "install prepared in $dir; dealer portal stand-in on http://127.0.0.1:$port/ (user dealer, password s3cret, log $dir/portal.log)"
