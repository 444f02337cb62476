// preload.js: part of a stand-in for CouchDB (pouchdb-server 4.2.0 from npm), loaded with `node -r ./preload.js`.
// It fixes the faults of the stock server that SelvaTro's HTTP calls hit; each is numbered below.
'use strict';
const http = require('http');

// A database, a document, or a `_design/...` / `_local/...` document; not attachments, not `_update/...` calls.
function isDbOrDoc(parts) {
  let second = '';
  try { second = decodeURIComponent(parts[1] || ''); } catch (e) { return false; }
  if (parts.length === 1) return !parts[0].startsWith('_');
  if (parts.length === 2) return !second.startsWith('_') || /^_(design|local)\/[^/]+$/.test(second);
  return parts.length === 3 && (parts[1] === '_design' || parts[1] === '_local');
}

const emit = http.Server.prototype.emit;
http.Server.prototype.emit = function (event, req, res) {
  if (event === 'listening' && !this.standinReady) {
    this.standinReady = true;
    this.keepAliveTimeout = 120000; // (5) .NET reuses idle sockets for ~100 s; node's default is 5 s
    this.headersTimeout = 121000;
    const seen = new Set();         // (6) stay up on uncaught errors once listening; log each one once
    process.on('uncaughtException', (err) => {
      const text = String(err && err.stack || err);
      if (!seen.has(text)) { seen.add(text); console.error('couchdb stand-in: uncaught error: ' + text); }
    });
  }
  if (event === 'request') {
    delete req.headers.authorization; // (1) Basic auth gets 401 in admin party: drop it
    // (8) CouchDB reads '+' in the path as a space (the app form-encodes some ids): do the same
    req.url = req.url.replace(/^[^?]*/, (path) => path.replace(/\+/g, '%20'));
    const parts = req.url.split('?')[0].split('/').filter(Boolean);
    if (req.method === 'PUT' && parts.length === 2 && parts[1] === '_revs_limit') { // (4) not implemented
      req.resume();
      res.writeHead(200, { 'Content-Type': 'application/json' });
      res.end('{"ok":true}\n');
      return true;
    }
    if ((req.method === 'PUT' || req.method === 'POST') && isDbOrDoc(parts)) {
      req.headers['content-type'] = 'application/json'; // (2) text/plain bodies are otherwise stored empty
    }
  }
  return emit.apply(this, arguments);
};

// (3) Header values above U+00FF (e.g. X-Couch-Id of an id with ✔️) make node throw: percent-encode those characters.
const setHeader = http.OutgoingMessage.prototype.setHeader;
http.OutgoingMessage.prototype.setHeader = function (name, value) {
  const fix = (v) => (typeof v === 'string' ? v.replace(/[^\x00-\xff]+/gu, encodeURIComponent) : v);
  return setHeader.call(this, name, Array.isArray(value) ? value.map(fix) : fix(value));
};

// (7) Design functions are compiled as `return <source>`, so one that starts with a comment spanning
// lines compiles to `return;`. CouchDB takes them: compile `return (<source>)` instead.
const Module = require('module');
const compile = Module.prototype._compile;
Module.prototype._compile = function (content, filename) {
  return compile.call(this, content.split('evalProgram("return " + program').join('evalProgram("return (" + program + "\\n)"'), filename);
};
