#!/usr/bin/python3
"""Stand-in for the web host, which can't be had here: an FTP server on localhost:21 with explicit
TLS required, whose SITE PS, SITE KILL <text> and SITE START list, stop and start what it runs.
START moves the uploaded files out of the FTP root into SITE and runs COMMAND there.
Each reply line is a JSON item; KILL and START report only what went wrong.
Usage: ftphost.py CERT KEY ROOT SITE USER PASSWORD COMMAND..."""
import json, os, shutil, subprocess, sys, tempfile, time
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer

cert, key, root, site, user, password, *command = sys.argv[1:]
started = []  # (name, process, output file)


def report(name, process, output):
    output.seek(0)
    return {'Arg0': name, 'CommandLine': ' '.join(process.args),
            'Stdout': output.read().decode(errors='replace'), 'ExitCode': process.returncode}


class Handler(TLS_FTPHandler):
    certfile, keyfile = cert, key
    tls_control_required = True
    proto_cmds = dict(TLS_FTPHandler.proto_cmds, **{
        'SITE ' + name: dict(perm=None, auth=True, arg=arg, help='Syntax: SITE ' + name)
        for name, arg in (('PS', False), ('KILL', True), ('START', False))})

    def reply(self, items):
        self.push('200-Report follows.\r\n' + ''.join(json.dumps(item) + '\r\n' for item in items))
        self.respond('200 End of report.')

    def ftp_SITE_PS(self, line):
        self.reply({'Name': name, 'CmdLine': ' '.join(process.args)}
                   for name, process, _ in started if process.poll() is None)

    def ftp_SITE_KILL(self, text):
        failed = []
        for name, process, output in started:
            if text in ' '.join(process.args) and process.poll() is None:
                process.terminate()
                try:
                    process.wait(10)
                except subprocess.TimeoutExpired:
                    failed.append(report(name, process, output))
        self.reply(failed)

    def ftp_SITE_START(self, line):
        shutil.copytree(root, site, dirs_exist_ok=True)
        for entry in os.scandir(root):
            shutil.rmtree(entry.path) if entry.is_dir() else os.remove(entry.path)
        output = tempfile.TemporaryFile()
        process = subprocess.Popen(command, cwd=site, stdout=output, stderr=subprocess.STDOUT)
        name = os.path.basename(command[-1]) + '-start'
        started.append((name, process, output))
        time.sleep(3)
        self.reply([report(name, process, output)] if process.poll() is not None else [])


authorizer = DummyAuthorizer()
authorizer.add_user(user, password, root, perm='elradfmwMT')
Handler.authorizer = authorizer
os.makedirs(site, exist_ok=True)
FTPServer(('127.0.0.1', 21), Handler).serve_forever()
