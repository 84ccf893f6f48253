#!/usr/bin/env python3
"""Stand-in for YouTube's servers (the gdata feed, watch and user pages, thumbnails and video files),
which are gone and which these machines cannot reach. It is a local HTTP proxy on 127.0.0.1: point
the program at it with http_proxy=http://127.0.0.1:PORT and it answers every request sent through it
from a small catalogue of videos. Video files and thumbnails are made once with ffmpeg.

Usage: youtube.py PORT
"""
import html
import http.server
import os
import subprocess
import sys
import tempfile
import threading
import time
import urllib.parse

CATALOGUE = {
    "a1B2c3D4e5F": dict(title="Žluťoučký kůň: a/b?", author="TubeUser", published="2010-12-24T12:00:00.000Z",
                        duration=5, qualities=[34, 5], related=["Zz9Yy8Xx7Ww", "Hh1Gg2Ff3Ee"]),
    "Zz9Yy8Xx7Ww": dict(title="Café en été", author="TubeUser", published="2011-03-05T12:00:00.000Z",
                        duration=4, qualities=[22, 35, 34], related=["a1B2c3D4e5F"]),
    "Hh1Gg2Ff3Ee": dict(title="Long concert", author="OtherUser", published="2009-07-01T12:00:00.000Z",
                        duration=3725, qualities=[5], related=["Zz9Yy8Xx7Ww"]),
}

H264 = ["-c:v", "libx264", "-preset", "ultrafast", "-pix_fmt", "yuv420p", "-c:a", "aac"]
QUALITIES = {  # id: container, frame size, codecs
    5: ("flv", "320x240", ["-c:v", "flv", "-c:a", "libmp3lame", "-ar", "22050", "-ac", "1"]),
    34: ("flv", "640x360", H264),
    35: ("flv", "854x480", H264),
    22: ("mp4", "1280x720", H264),
    37: ("mp4", "1920x1080", H264),
    38: ("mp4", "4096x3072", H264),
}
BYTES_PER_SECOND = 512 * 1024  # a video is sent at this rate, as by a throttling server

CACHE = os.path.join(tempfile.gettempdir(), "youtube-stand-in")
made = threading.Lock()


def make(name, arguments):
    """The cached file of that name, made with ffmpeg the first time."""
    path = os.path.join(CACHE, name)
    with made:
        if not os.path.exists(path):
            os.makedirs(CACHE, exist_ok=True)
            part = os.path.join(CACHE, "part-" + name)
            subprocess.run(["ffmpeg", "-v", "error", "-y"] + arguments + [part], check=True)
            os.replace(part, path)
    with open(path, "rb") as f:
        return f.read()


def video_file(video_id, quality):
    container, size, codecs = QUALITIES[quality]
    seconds = CATALOGUE[video_id]["duration"]
    return make("%s-%d.%s" % (video_id, quality, container),
                ["-f", "lavfi", "-i", "testsrc=size=%s:rate=25:duration=%d" % (size, seconds),
                 "-f", "lavfi", "-i", "sine=frequency=440:sample_rate=44100:duration=%d" % seconds]
                + codecs + ["-f", container])


def thumbnail(video_id):
    return make(video_id + ".jpg", ["-f", "lavfi", "-i", "testsrc=size=120x90", "-frames:v", "1"])


def video_link(video_id, quality):
    return "http://v%d.lscache%d.c.youtube.com/videoplayback?id=%s&itag=%d" % (quality % 9, quality % 7, video_id, quality)


def feed_entry(video_id):
    video = CATALOGUE[video_id]
    # one element a line: the downloader's reader steps one node past each element it reads
    return "\n".join([
        "<?xml version='1.0' encoding='UTF-8'?>",
        "<entry xmlns='http://www.w3.org/2005/Atom' xmlns:yt='http://gdata.youtube.com/schemas/2007'>",
        "<id>http://gdata.youtube.com/feeds/api/videos/%s</id>" % video_id,
        "<published>%s</published>" % video["published"],
        "<title type='text'>%s</title>" % html.escape(video["title"]),
        "<author><name>%s</name><uri>http://gdata.youtube.com/feeds/api/users/%s</uri></author>"
        % (html.escape(video["author"]), video["author"]),
        "<yt:duration seconds='%d'/>" % video["duration"],
        "</entry>", ""]).encode("utf-8")


def watch_page(video_id):
    video = CATALOGUE[video_id]
    fmt_url_map = ",".join("%d|%s" % (q, video_link(video_id, q)) for q in video["qualities"])
    related = "".join('<li><a href="/watch?v=%s&amp;feature=related">%s</a></li>\n'
                      % (r, html.escape(CATALOGUE[r]["title"])) for r in video["related"])
    return ('<html><head><title>%s - YouTube</title>\n'
            '<link rel="canonical" href="http://www.youtube.com/watch?v=%s"></head><body>\n'
            '<embed src="http://s.ytimg.com/yt/swf/watch.swf" flashvars="video_id=%s&fmt_url_map=%s&title=%s">\n'
            '<a href="/user/%s">%s</a>\n<ul>\n%s</ul></body></html>\n'
            % (html.escape(video["title"]), video_id, video_id, urllib.parse.quote(fmt_url_map, safe=""),
               urllib.parse.quote(video["title"]), video["author"], video["author"], related)).encode("utf-8")


def user_page(author):
    videos = [v for v in CATALOGUE if CATALOGUE[v]["author"] == author]
    if not videos:
        return None
    links = "".join('<li><a href="http://www.youtube.com/watch?v=%s&amp;feature=channel">%s</a></li>\n'
                    % (v, html.escape(CATALOGUE[v]["title"])) for v in videos)
    return ('<html><head><title>%s - YouTube</title></head><body>\n'
            '<embed src="http://www.youtube.com/v/%s?fs=1">\n<ul>\n%s</ul></body></html>\n'
            % (author, videos[0], links)).encode("utf-8")


class Proxy(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        host = url.netloc or self.headers.get("Host", "")
        query = urllib.parse.parse_qs(url.query)
        parts = url.path.strip("/").split("/")
        video_id = (query.get("v") or query.get("id") or [parts[-1]])[0]
        answer, kind, rate = None, "text/html; charset=utf-8", None
        try:
            if host == "gdata.youtube.com" and url.path.startswith("/feeds/api/videos/") and video_id in CATALOGUE:
                answer, kind = feed_entry(video_id), "application/atom+xml; charset=UTF-8"
            elif host == "www.youtube.com" and url.path == "/watch" and video_id in CATALOGUE:
                answer = watch_page(video_id)
            elif host == "www.youtube.com" and parts[0] == "user" and len(parts) == 2:
                answer = user_page(parts[1])
            elif host.endswith("ytimg.com") and parts[0] == "vi" and parts[1] in CATALOGUE:
                answer, kind = thumbnail(parts[1]), "image/jpeg"
            elif host.endswith(".c.youtube.com") and url.path == "/videoplayback" and video_id in CATALOGUE:
                quality = int(query.get("itag", ["0"])[0])
                if quality in CATALOGUE[video_id]["qualities"]:
                    answer, kind, rate = video_file(video_id, quality), "video/" + QUALITIES[quality][0], BYTES_PER_SECOND
        except (ValueError, subprocess.CalledProcessError) as error:
            self.send_error(500, str(error))
            return
        if answer is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        try:
            step = rate // 16 if rate else len(answer)
            for start in range(0, len(answer), step):
                self.wfile.write(answer[start:start + step])
                if rate:
                    time.sleep(1 / 16)
        except (BrokenPipeError, ConnectionResetError):
            pass  # the downloader stopped

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Proxy).serve_forever()
