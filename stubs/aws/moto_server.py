#!/usr/bin/env python3
"""Stand-in for the AWS services the back end calls (RDS, CloudWatch, EC2): starts moto's server on 127.0.0.1.

moto's server imports flask_cors, which is not installed here, so a CORS that does nothing takes its place.
Usage: python3 stubs/aws/moto_server.py --port 5000   (--port 0 takes a free port; the line printed names it)
"""
import argparse, sys, threading, types

flask_cors = types.ModuleType("flask_cors")
flask_cors.CORS = lambda app, *args, **kwargs: app
sys.modules.setdefault("flask_cors", flask_cors)

from moto.server import ThreadedMotoServer  # noqa: E402  (needs flask_cors above)

parser = argparse.ArgumentParser(description="moto server on 127.0.0.1")
parser.add_argument("--port", type=int, default=5000)
server = ThreadedMotoServer("127.0.0.1", parser.parse_args().port, verbose=False)
server.start()
print("moto listening on http://%s:%d" % server.get_host_and_port(), flush=True)
try:
    threading.Event().wait()
except KeyboardInterrupt:
    server.stop()
