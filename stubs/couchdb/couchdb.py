#!/usr/bin/env python3
"""Stand-in for a CouchDB server (CouchDB is not in Debian), for the tests of CouchDbDataProvider.

Serves on 127.0.0.1, port given as first argument, the databases of the data folder (second argument,
by default data/ beside this file): each file <name>.json holds the documents of database <name> as a
JSON array. It answers, computed from those documents:
  GET /<db>/_all_docs                          startkey, endkey, include_docs, descending, limit
  GET /<db>/_design/<ddoc>/_view/<view>        the same, plus key; the view's map function is run
A map function is a small JavaScript subset: function(doc) { if (condition) emit(key, value); } with
member access, literals, arrays, objects, == != < > <= >= && || !. Keys sort as CouchDB collates them
(null, false, true, numbers, strings, arrays, objects), strings by code point.
Start it by hand with: python3 stubs/couchdb/couchdb.py 5984
"""
import json
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote

DATA = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "data")

TOKEN = re.compile(r"\s*(?:(\d+(?:\.\d+)?)|(\"(?:[^\"\\]|\\.)*\"|'(?:[^'\\]|\\.)*')|([A-Za-z_$][\w$]*)|(===|!==|==|!=|<=|>=|&&|\|\||[-<>!(){}\[\].,:;]))")


def tokenize(text):
    tokens, pos = [], 0
    text = text.strip()
    while pos < len(text):
        m = TOKEN.match(text, pos)
        if not m:
            raise ValueError("cannot read map function at: " + text[pos:pos + 20])
        number, string, name, op = m.groups()
        if number is not None:
            tokens.append(("lit", float(number) if "." in number else int(number)))
        elif string is not None:
            if string[0] == "'":
                string = '"' + string[1:-1].replace("\\'", "'").replace('"', '\\"') + '"'
            tokens.append(("lit", json.loads(string)))
        elif name is not None:
            tokens.append(("name", name))
        else:
            tokens.append(("op", op))
        pos = m.end()
    return tokens


class MapFunction:
    """Parses a map function into nested Python closures; calling it with a document gives its emits."""

    def __init__(self, source):
        self.tokens, self.pos = tokenize(source), 0
        self.expect("name", "function")
        self.expect("op", "(")
        self.param = self.take()[1]
        self.expect("op", ")")
        self.body = self.statement()

    def take(self):
        token = self.tokens[self.pos]
        self.pos += 1
        return token

    def peek(self, *values):
        return self.pos < len(self.tokens) and self.tokens[self.pos][1] in values and self.tokens[self.pos][0] != "lit"

    def expect(self, kind, value):
        token = self.take()
        if token != (kind, value):
            raise ValueError("expected %s, found %s" % (value, token[1]))

    def statement(self):
        if self.peek("{"):
            self.take()
            statements = []
            while not self.peek("}"):
                statements.append(self.statement())
            self.take()
            return lambda doc, out: [s(doc, out) for s in statements]
        if self.peek("if"):
            self.take()
            self.expect("op", "(")
            condition = self.expression()
            self.expect("op", ")")
            then = self.statement()
            return lambda doc, out: then(doc, out) if truthy(condition(doc)) else None
        self.expect("name", "emit")
        self.expect("op", "(")
        key = self.expression()
        self.expect("op", ",")
        value = self.expression()
        self.expect("op", ")")
        if self.peek(";"):
            self.take()
        return lambda doc, out: out.append((key(doc), value(doc)))

    def expression(self):
        left = self.conjunction()
        while self.peek("||"):
            self.take()
            first, second = left, self.conjunction()
            left = lambda doc, a=first, b=second: a(doc) if truthy(a(doc)) else b(doc)
        return left

    def conjunction(self):
        left = self.comparison()
        while self.peek("&&"):
            self.take()
            first, second = left, self.comparison()
            left = lambda doc, a=first, b=second: b(doc) if truthy(a(doc)) else a(doc)
        return left

    def comparison(self):
        left = self.unary()
        if self.peek("==", "===", "!=", "!==", "<", ">", "<=", ">="):
            op, right = self.take()[1], self.unary()
            compare = {"==": lambda c: c == 0, "===": lambda c: c == 0, "!=": lambda c: c != 0, "!==": lambda c: c != 0,
                       "<": lambda c: c < 0, ">": lambda c: c > 0, "<=": lambda c: c <= 0, ">=": lambda c: c >= 0}[op]
            return lambda doc, a=left, b=right: compare(collate(a(doc), b(doc)))
        return left

    def unary(self):
        if self.peek("!"):
            self.take()
            operand = self.unary()
            return lambda doc: not truthy(operand(doc))
        return self.postfix(self.primary())

    def postfix(self, value):
        while self.peek(".", "["):
            if self.take()[1] == ".":
                name = self.take()[1]
                value = lambda doc, v=value, n=name: member(v(doc), n)
            else:
                index = self.expression()
                self.expect("op", "]")
                value = lambda doc, v=value, i=index: member(v(doc), i(doc))
        return value

    def primary(self):
        kind, value = self.take()
        if kind == "lit":
            return lambda doc: value
        if kind == "name":
            constants = {"null": None, "undefined": None, "true": True, "false": False}
            if value in constants:
                return lambda doc: constants[value]
            if value != self.param:
                raise ValueError("unknown name " + value)
            return lambda doc: doc
        if value == "(":
            inner = self.expression()
            self.expect("op", ")")
            return inner
        if value == "[":
            items = []
            while not self.peek("]"):
                items.append(self.expression())
                if self.peek(","):
                    self.take()
            self.take()
            return lambda doc: [item(doc) for item in items]
        if value == "{":
            members = []
            while not self.peek("}"):
                name = self.take()[1]
                self.expect("op", ":")
                members.append((name, self.expression()))
                if self.peek(","):
                    self.take()
            self.take()
            return lambda doc: {name: item(doc) for name, item in members}
        raise ValueError("unexpected " + str(value))

    def __call__(self, doc):
        out = []
        self.body(doc, out)
        return out


def member(value, name):
    if isinstance(value, dict):
        return value.get(name)
    if isinstance(value, list) and isinstance(name, int) and 0 <= name < len(value):
        return value[name]
    if isinstance(value, (list, str)) and name == "length":
        return len(value)
    return None


def truthy(value):
    return value not in (None, False, 0, "")


def rank(value):
    if value is None:
        return 0
    if value is False:
        return 1
    if value is True:
        return 2
    if isinstance(value, (int, float)):
        return 3
    if isinstance(value, str):
        return 4
    return 5 if isinstance(value, list) else 6


def collate(a, b):
    """-1, 0 or 1 as CouchDB orders view keys."""
    ra, rb = rank(a), rank(b)
    if ra != rb:
        return -1 if ra < rb else 1
    if ra == 5:
        for x, y in zip(a, b):
            c = collate(x, y)
            if c:
                return c
        return collate(len(a), len(b))
    if ra == 6:
        return collate([[k, v] for k, v in a.items()], [[k, v] for k, v in b.items()])
    return (a > b) - (a < b)


class CollationKey:
    def __init__(self, value):
        self.value = value

    def __lt__(self, other):
        return collate(self.value, other.value) < 0


def load(db):
    path = os.path.join(DATA, db + ".json")
    if not re.fullmatch(r"[a-z][a-z0-9_$()+/-]*", db) or not os.path.isfile(path):
        return None
    with open(path, encoding="utf-8") as f:
        return json.load(f)


def select(rows, query):
    """Applies descending, key, startkey, endkey and limit to rows sorted by key; gives the answer."""
    descending = query.get("descending") == "true"
    ordered = rows[::-1] if descending else rows
    sign = -1 if descending else 1
    chosen = ordered
    if "key" in query:
        chosen = [r for r in chosen if collate(r["key"], json.loads(query["key"])) == 0]
    if "startkey" in query:
        chosen = [r for r in chosen if sign * collate(r["key"], json.loads(query["startkey"])) >= 0]
    if "endkey" in query:
        chosen = [r for r in chosen if sign * collate(r["key"], json.loads(query["endkey"])) <= 0]
    offset = next((i for i, r in enumerate(ordered) if chosen and r is chosen[0]), len(ordered))
    if "limit" in query:
        chosen = chosen[:int(query["limit"])]
    return {"total_rows": len(rows), "offset": offset, "rows": chosen}


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        data = json.dumps(body).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        parts = [unquote(p) for p in url.path.strip("/").split("/")]
        docs = load(parts[0]) if parts and parts[0] else None
        if docs is None:
            return self.answer(404, {"error": "not_found", "reason": "Database does not exist."})
        include_docs = query.get("include_docs") == "true"
        if parts[1:] == ["_all_docs"]:
            rows = [{"id": d["_id"], "key": d["_id"], "value": {"rev": d.get("_rev")}} for d in docs]
            rows.sort(key=lambda r: CollationKey(r["key"]))
            result = select(rows, query)
            if include_docs:
                by_id = {d["_id"]: d for d in docs}
                for r in result["rows"]:
                    r["doc"] = by_id[r["id"]]
            return self.answer(200, result)
        if len(parts) == 5 and parts[1] == "_design" and parts[3] == "_view":
            design = next((d for d in docs if d["_id"] == "_design/" + parts[2]), None)
            view = (design or {}).get("views", {}).get(parts[4])
            if view is None:
                return self.answer(404, {"error": "not_found", "reason": "missing_named_view"})
            try:
                function = MapFunction(view["map"])
            except (ValueError, IndexError) as e:
                return self.answer(500, {"error": "compilation_error", "reason": str(e)})
            rows = []
            for doc in sorted((d for d in docs if not d["_id"].startswith("_design/")), key=lambda d: d["_id"]):
                for key, value in function(doc):
                    row = {"id": doc["_id"], "key": key, "value": value}
                    if include_docs:
                        row["doc"] = doc
                    rows.append(row)
            rows.sort(key=lambda r: (CollationKey(r["key"]), r["id"]))
            return self.answer(200, select(rows, query))
        return self.answer(404, {"error": "not_found", "reason": "missing"})

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
