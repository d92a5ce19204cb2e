#!/usr/bin/env python3
"""Stand-in for the game's update server, which cannot be had here.

Usage (as root): python3 stubs/update_server.py ROOT

Each folder ROOT/<name> is served at https://contoso.example/files/<name>/ :
  patch.ini          one "md5|relative path|relative path.7z;" entry for each file in the folder,
                     made from the folder as it is at the time of the request
  <relative path>.7z that file packed as LZMA with the 13-byte header the updater reads; the path's
                     case is ignored, as on a Windows server

At start it makes (once) a local CA and a certificate for contoso.example, trusts the CA on this
machine (update-ca-certificates, which Debian's ca-certificates-mono passes on to Mono), points
contoso.example at 127.0.0.1 in /etc/hosts and listens on 127.0.0.1:443.
"""
import hashlib
import http.server
import lzma
import os
import ssl
import subprocess
import sys
import urllib.parse

HOST = 'contoso.example'
STATE = '/var/lib/contoso-update-server'
TRUSTED_CA = '/usr/local/share/ca-certificates/contoso-update-server.crt'


def run(*args):
    subprocess.run(args, check=True, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)


def setup():
    os.makedirs(STATE, exist_ok=True)
    ca, cert, key = (os.path.join(STATE, name) for name in ('ca.crt', 'server.crt', 'server.key'))
    if not os.path.exists(cert):
        ca_key, csr, ext = (os.path.join(STATE, name) for name in ('ca.key', 'server.csr', 'server.ext'))
        run('openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '3650',
            '-subj', '/CN=Contoso update server stand-in CA', '-keyout', ca_key, '-out', ca)
        run('openssl', 'req', '-newkey', 'rsa:2048', '-nodes', '-subj', '/CN=' + HOST, '-keyout', key, '-out', csr)
        with open(ext, 'w') as f:
            f.write('subjectAltName=DNS:%s\nextendedKeyUsage=serverAuth\n' % HOST)
        run('openssl', 'x509', '-req', '-days', '3650', '-in', csr, '-CA', ca, '-CAkey', ca_key,
            '-CAcreateserial', '-extfile', ext, '-out', cert)
    with open(ca, 'rb') as f:
        ca_bytes = f.read()
    if not os.path.exists(TRUSTED_CA) or open(TRUSTED_CA, 'rb').read() != ca_bytes:
        with open(TRUSTED_CA, 'wb') as f:
            f.write(ca_bytes)
        run('update-ca-certificates')
    with open('/etc/hosts') as f:
        if not any(HOST in line.split()[1:] for line in f if not line.startswith('#')):
            with open('/etc/hosts', 'a') as hosts:
                hosts.write('127.0.0.1 %s\n' % HOST)
    return cert, key


def find(folder, relative):
    """The file at relative path, its case ignored as on a Windows server ('System' finds 'system')."""
    path = folder
    for part in relative.split('/'):
        names = {name.lower(): name for name in os.listdir(path)} if os.path.isdir(path) else {}
        path = os.path.join(path, names.get(part.lower(), part))
    return os.path.normpath(path)


def manifest(folder):
    entries = []
    for directory, _, files in sorted(os.walk(folder)):
        for name in sorted(files):
            path = os.path.join(directory, name)
            relative = os.path.relpath(path, folder).replace(os.sep, '/')
            with open(path, 'rb') as f:
                digest = hashlib.md5(f.read()).hexdigest()
            entries.append('%s|%s|%s.7z;\n' % (digest, relative, relative))
    return ''.join(entries).encode()


class Handler(http.server.BaseHTTPRequestHandler):
    root = '.'

    def do_GET(self):
        parts = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path).split('/', 3)
        body = None
        if len(parts) == 4 and parts[0] == '' and parts[1] == 'files':
            folder = os.path.normpath(os.path.join(self.root, parts[2]))
            target = find(folder, parts[3][:-3])
            if os.path.dirname(folder) != self.root or not os.path.isdir(folder):
                pass
            elif parts[3] == 'patch.ini':
                body = manifest(folder)
            elif parts[3].endswith('.7z') and target.startswith(folder + os.sep) and os.path.isfile(target):
                with open(target, 'rb') as f:
                    body = lzma.compress(f.read(), format=lzma.FORMAT_ALONE)
        if body is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header('Content-Type', 'application/octet-stream')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    if len(sys.argv) != 2:
        sys.exit('usage: update_server.py ROOT')
    Handler.root = os.path.abspath(sys.argv[1])
    cert, key = setup()
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    server = http.server.ThreadingHTTPServer(('127.0.0.1', 443), Handler)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print('serving %s at https://%s/files/' % (Handler.root, HOST), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
