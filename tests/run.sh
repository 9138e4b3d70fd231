#!/bin/bash
# End-to-end tests (as root): build, install, start the document-server stand-in and the service, check each job.
cd "$(dirname "$0")/.."
dotnet build Security.slnx && bash stubs/install.sh || exit 1
K="/Program Files (x86)/UBYS/UBYSHost/Projects/KamuSM"
T=$(mktemp -d); D=$T/documents; mkdir $D; echo first > $D/a.txt; echo second > $D/b.txt
cp "$K/KamuSMHost.exe" "$K/KamuSMHost.vshost.exe"; rm -f "$K/KamuSMHost.log"
python3 stubs/erms.py 8089 $D & E=$!
python3 -m http.server 8090 --bind 127.0.0.1 --directory $T & H=$!
trap 'kill $E $H $(cat $T/lock 2>/dev/null) 2>/dev/null' EXIT
tmux new-session -d "mono-service --no-daemon -d:/ -l:$T/lock $PWD/LandaDor.ESignService/bin/Debug/net48/ESignService.exe"
pass=0; fail=0
check() { if eval "$2" >/dev/null 2>&1; then echo "ok: $1"; pass=$((pass+1)); else echo "FAIL: $1"; fail=$((fail+1)); fi; }
api() { curl -si "http://localhost:2150/ikc/signer$1" > $T/out; }
sign() { api "?baseadress=http://127.0.0.1:$1/${4-documents/}&documents=a.txt,b.txt&pin=$2&xlong=$3"; }
verify() { openssl cms -verify -inform DER -binary -noverify -content $D/$1 -in $2/$1.p7s -out /dev/null; }
for i in $(seq 60); do api && break; sleep 1; done
check "the service starts the host, not the excluded copy" 'pgrep -f KamuSMHost.exe && ! pgrep -f vshost'
check "InitializeCert gives true, CORS header, JSON" 'grep -q "Allow-Origin: \*" $T/out && grep -q "Type: application/json" $T/out && tail -1 $T/out | grep -qx true'
mv "$K/card.p12" $T; api; mv $T/card.p12 "$K"
check "InitializeCert without a card gives an error" 'grep -q "No e-signature card" $T/out'
sign 8089 1234 false
tail -1 $T/out | python3 -c 'import sys, json, base64
for d in json.load(sys.stdin): open(sys.argv[1] + "/" + d["SignedFileName"], "wb").write(base64.b64decode(d["SignedData"]))' $T
check "two documents come back signed" 'verify a.txt $T && verify b.txt $T'
sign 8089 0000 false
check "a wrong PIN gives its error" 'grep -q "Wrong PIN" $T/out'
sign 8089 1234 true
check "xlong leaves both signatures on the server" 'verify a.txt $D && verify b.txt $D'
rm $D/*.p7s; sign 8089 1234 true ""
check "xlong with a root base address" 'verify a.txt $D && verify b.txt $D'
sign 8090 1234 true
check "xlong refused by the server gives a logged error" 'grep -q " 500 " $T/out && grep -q "SignDocument exception" "$K/KamuSMHost.log"'
kill $(cat $T/lock)
for i in $(seq 20); do pgrep -f KamuSMHost.exe || break; sleep 1; done
check "stopping the service ends the host" '! pgrep -f KamuSMHost.exe'
echo "$pass passed, $fail failed"
[ $fail = 0 ]
