#!/usr/bin/env python3
# Stand-in for the game's API server (the host api.example that src/APIManager.cs names): sign-in,
# the player's uploads, mini-game scores and rankings, and shard points near a location, kept in
# memory. Run `python3 stubs/api-server/server.py [PORT]` (default 8090) and set
# UNITY_HOST_MAP=api.example=http://127.0.0.1:8090
import json, math, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

players = {}  # uuid -> {"data": ..., "profile": ...}, the last uploads
scores = {}   # game id -> uuid -> best score row

def login(q):
    return dict(players.get(q["uuid"], {}), uuid=q["uuid"])

def upload(key):
    def store(q):
        players.setdefault(q["uuid"], {})[key] = q[key]
        return {}
    return store

def score(q):
    rows = scores.setdefault(q["game"], {})
    best = max(q["score"], rows.get(q["uuid"], {}).get("record", 0))
    rows[q["uuid"]] = {"uuid": q["uuid"], "name": q["name"], "fb_id": q["fb_id"], "record": best}
    return {}

def ranking(q):
    rows = sorted(scores.get(q["game"], {}).values(), key=lambda r: -r["record"])
    return {"ranking": [dict(r, rank=i + 1) for i, r in enumerate(rows)]}

def metres(lat1, lon1, lat2, lon2):
    # Great-circle (haversine) distance on the Earth's mean radius.
    p1, p2 = math.radians(lat1), math.radians(lat2)
    a = math.sin((p2 - p1) / 2) ** 2 + math.cos(p1) * math.cos(p2) * math.sin(math.radians(lon2 - lon1) / 2) ** 2
    return 2 * 6371008.8 * math.asin(math.sqrt(a))

def neighbour(q):
    # Three shards (items 120-122) 30, 60 and 90 m from the centre of the ~100 m cell the player is in;
    # each one's distance is from the asked location.
    lon, lat = round(q["lon"], 3), round(q["lat"], 3)
    points = []
    for i in range(3):
        d, b = 30.0 * (i + 1), i * 2 * math.pi / 3
        plat = lat + d * math.cos(b) / 111320
        plon = lon + d * math.sin(b) / (111320 * math.cos(math.radians(lat)))
        points.append({"lon": plon, "lat": plat, "distance": metres(q["lat"], q["lon"], plat, plon), "radius": 150,
                       "fragment": 120 + i, "fragment_id": "%.3f:%.3f:%d" % (lon, lat, i)})
    return {"points": points}

ROUTES = {"login": login, "player/upload": upload("data"), "profile/upload": upload("profile"),
          "minigame/score": score, "minigame/ranking": ranking, "fragment/neighbour": neighbour}

class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        route = ROUTES.get(self.path.split("/v1/", 1)[-1])
        if route is None:
            return self.send_error(404)
        body = json.dumps(route(json.loads(self.rfile.read(int(self.headers["Content-Length"]))))).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8090), Handler).serve_forever()
