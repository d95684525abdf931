#!/usr/bin/env python3
"""Stand-in for a SharePoint site's REST API (/_api), for the tests of SharePointDataProvider.

Serves on 127.0.0.1, port given as first argument, the lists of a site file (second argument, by default
data/site.json beside this file: "pageSize" and "lists", each list with Id, Title, Hidden,
EnableAttachments, its fields and its items). It answers, computed from that file:
  GET /_api/lists                                   all lists as an Atom feed (XML)
  GET /_api/lists(guid'<id>')?$select=Title         one list (JSON, odata=verbose)
  GET /_api/lists/getbytitle('<title>')/fields      the fields, with $filter
  GET /_api/lists/getbytitle('<title>')/items       the items, with $filter, $orderby and paging by
                                                    $skiptoken ("__next" links, pageSize items a page)
$filter takes field eq/ne/gt/ge/lt/le literal ('text', numbers, true, false, null, datetime'…'),
joined by and/or/not and parentheses.
Start it by hand with: python3 stubs/sharepoint/sharepoint.py 8080
"""
import json
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote, quote
from xml.sax.saxutils import escape

SITE = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "data", "site.json")

TOKEN = re.compile(r"\s*(?:datetime'([^']*)'|'((?:[^']|'')*)'|(-?\d+(?:\.\d+)?)|([A-Za-z_][\w/]*)|([()]))")


def parse_filter(text):
    """Turns an OData $filter expression into a test on an entry (a dict)."""
    tokens, pos = [], 0
    while text[pos:].strip():
        m = TOKEN.match(text, pos)
        if not m:
            raise ValueError("cannot read $filter at: " + text[pos:])
        date, string, number, name, paren = m.groups()
        if date is not None:
            tokens.append(("lit", date.rstrip("Z")))
        elif string is not None:
            tokens.append(("lit", string.replace("''", "'")))
        elif number is not None:
            tokens.append(("lit", float(number) if "." in number else int(number)))
        elif name in ("true", "false", "null"):
            tokens.append(("lit", {"true": True, "false": False, "null": None}[name]))
        else:
            tokens.append(("op", name or paren))
        pos = m.end()
    tokens.append(("end", None))
    at = [0]

    def take():
        at[0] += 1
        return tokens[at[0] - 1]

    def peek(value):
        return tokens[at[0]] == ("op", value)

    def disjunction():
        left = conjunction()
        while peek("or"):
            take()
            a, b = left, conjunction()
            left = lambda e, a=a, b=b: a(e) or b(e)
        return left

    def conjunction():
        left = negation()
        while peek("and"):
            take()
            a, b = left, negation()
            left = lambda e, a=a, b=b: a(e) and b(e)
        return left

    def negation():
        if peek("not"):
            take()
            inner = negation()
            return lambda e: not inner(e)
        if peek("("):
            take()
            inner = disjunction()
            if take() != ("op", ")"):
                raise ValueError("missing ) in $filter")
            return inner
        kind, field = take()
        _, op = take()
        kind2, literal = take()
        if kind != "op" or kind2 != "lit" or op not in COMPARE:
            raise ValueError("cannot read comparison in $filter")
        return lambda e: COMPARE[op](value_of(e, field), literal)

    test = disjunction()
    if tokens[at[0]][0] != "end":
        raise ValueError("unexpected text in $filter")
    return test


def value_of(entry, field):
    value = entry.get(field)
    return value.rstrip("Z") if isinstance(value, str) and re.match(r"\d{4}-\d\d-\d\dT", value) else value


def ordered(a, b, test):
    return a is not None and b is not None and isinstance(a, str) == isinstance(b, str) and test(a, b)


COMPARE = {
    "eq": lambda a, b: a == b, "ne": lambda a, b: a != b,
    "gt": lambda a, b: ordered(a, b, lambda x, y: x > y), "ge": lambda a, b: ordered(a, b, lambda x, y: x >= y),
    "lt": lambda a, b: ordered(a, b, lambda x, y: x < y), "le": lambda a, b: ordered(a, b, lambda x, y: x <= y),
}


def order_by(items, text):
    for part in reversed([p.strip() for p in text.split(",") if p.strip()]):
        name, _, direction = part.partition(" ")
        present = [i for i in items if i.get(name) is not None]
        missing = [i for i in items if i.get(name) is None]
        present.sort(key=lambda i: i[name], reverse=direction.strip().lower() == "desc")
        items = missing + present
    return items


def load():
    with open(SITE, encoding="utf-8") as f:
        return json.load(f)


def list_feed(site):
    ns = ('xmlns="http://www.w3.org/2005/Atom" xmlns:d="http://schemas.microsoft.com/ado/2007/08/dataservices" '
          'xmlns:m="http://schemas.microsoft.com/ado/2007/08/dataservices/metadata"')
    entries = []
    for lst in site["lists"]:
        props = "".join("<d:%s>%s</d:%s>" % (k, escape(str(lst[k]).lower() if isinstance(lst[k], bool) else str(lst[k])), k)
                        for k in ("Id", "Title", "Hidden", "EnableAttachments") if k in lst)
        entries.append('<entry><id>%s</id><title type="text">%s</title><content type="application/xml"><m:properties>%s'
                       '</m:properties></content></entry>' % (escape(lst["Id"]), escape(lst["Title"]), props))
    return '<?xml version="1.0" encoding="utf-8"?><feed %s><title type="text">Lists</title>%s</feed>' % (ns, "".join(entries))


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type="application/json;odata=verbose;charset=utf-8"):
        data = (body if isinstance(body, str) else json.dumps(body)).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def error(self, status, message):
        self.answer(status, {"error": {"code": str(status), "message": {"lang": "en-US", "value": message}}})

    def do_GET(self):
        url = urlsplit(self.path)
        path = unquote(url.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        site = load()
        if path == "/_api/lists":
            return self.answer(200, list_feed(site), "application/atom+xml;type=feed;charset=utf-8")
        m = re.fullmatch(r"/_api/lists\(guid'([^']*)'\)", path)
        if m:
            lst = next((l for l in site["lists"] if l["Id"].lower() == m.group(1).lower()), None)
            if lst is None:
                return self.error(404, "List does not exist.")
            names = query.get("$select", "Id,Title,Hidden,EnableAttachments").split(",")
            return self.answer(200, {"d": {n: lst[n] for n in names if n in lst}})
        m = re.fullmatch(r"/_api/lists/getbytitle\('((?:[^']|'')*)'\)/(fields|items)", path)
        if not m:
            return self.error(404, "Unknown path.")
        title = m.group(1).replace("''", "'")
        lst = next((l for l in site["lists"] if l["Title"] == title), None)
        if lst is None:
            return self.error(404, "List '%s' does not exist." % title)
        if m.group(2) == "fields":
            entries = [dict({"Hidden": False}, **f) for f in lst["fields"]]
        else:
            entries = [dict(i, ID=i["Id"]) for i in lst["items"]]
        try:
            if "$filter" in query:
                test = parse_filter(query["$filter"])
                entries = [e for e in entries if test(e)]
        except ValueError as e:
            return self.error(400, str(e))
        if "$orderby" in query:
            entries = order_by(entries, query["$orderby"])
        result = {"results": entries}
        if m.group(2) == "items":
            skip = int(query.get("$skiptoken", "0"))
            size = site.get("pageSize", 100)
            result["results"] = entries[skip:skip + size]
            if skip + size < len(entries):
                query["$skiptoken"] = str(skip + size)
                result["__next"] = "http://%s%s?%s" % (self.headers.get("Host"), url.path,
                                                       "&".join(k + "=" + quote(v, safe="") for k, v in query.items()))
        return self.answer(200, {"d": result})

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
