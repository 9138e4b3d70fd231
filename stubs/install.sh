#!/bin/bash
# Stand-in for the Windows installer: lays out, as root after the build, the folders that the service
# and the host name in their code, as Mono sees Windows paths (drive C: is /), and a test card, PIN 1234.
set -e
cd "$(dirname "$0")/.."
P="/Program Files (x86)/UBYS/UBYSHost/Projects"
W='C:\Program Files (x86)\UBYS\UBYSHost\Projects'
mkdir -p "$P/KamuSM"
cp KamuSMHost/bin/Debug/net48/* "$P/KamuSM"
cp KamuSMSignerController/bin/Debug/net48/* "$P/KamuSM"
ln -sfn / /C:
ln -sfn "$P" "/$W"
cd "$P/KamuSM"
ln -sfn / C:
ln -sfn .. "$W"
ln -sfn KamuSMSignerController.dll "$W\KamuSM\KamuSMSignerController.dll"
openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=Test -keyout key.pem -out cert.pem 2>/dev/null
openssl pkcs12 -export -legacy -inkey key.pem -in cert.pem -passout pass:1234 -out card.p12
rm key.pem cert.pem
