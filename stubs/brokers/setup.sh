#!/usr/bin/env bash
# Stand-in setup for the broker websites: points their host names at 127.0.0.1, makes a local CA and a
# certificate for them, puts the CA into Debian's and mono's stores, and starts server.py on 127.0.0.1:443.
# Idempotent: run it as often as you like (root needed).
set -e
here=$(cd "$(dirname "$0")" && pwd)
pki=/var/lib/fx-stand-in
hosts="demo.calnonex.co.jp fx-demo.sbisec.co.jp d.gaikaex.net"
for h in $hosts; do
    grep -q "^127.0.0.1 $h\$" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
done
mkdir -p $pki
if [ ! -f $pki/ca.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -keyout $pki/ca.key -out $pki/ca.crt -days 3650 -subj "/CN=FX stand-in CA" 2>/dev/null
fi
san=$(for h in $hosts; do printf 'DNS:%s,' $h; done)
if [ ! -f $pki/server.crt ] || [ "$(cat $pki/san 2>/dev/null)" != "$san" ]; then
    openssl req -newkey rsa:2048 -nodes -keyout $pki/server.key -out $pki/server.csr -subj "/CN=fx-stand-in" 2>/dev/null
    printf 'subjectAltName=%s\n' "${san%,}" > $pki/ext.cnf
    openssl x509 -req -in $pki/server.csr -CA $pki/ca.crt -CAkey $pki/ca.key -CAcreateserial -out $pki/server.crt -days 3650 -extfile $pki/ext.cnf 2>/dev/null
    echo "$san" > $pki/san
fi
if ! cmp -s $pki/ca.crt /usr/local/share/ca-certificates/fx-stand-in-ca.crt; then
    cp $pki/ca.crt /usr/local/share/ca-certificates/fx-stand-in-ca.crt
    update-ca-certificates > /dev/null
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null; then
    nohup python3 "$here/server.py" $pki/server.crt $pki/server.key > /tmp/fx-stand-in.log 2>&1 &
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null && break; sleep 0.1; done
fi
