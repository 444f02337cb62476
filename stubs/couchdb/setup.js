// setup.js: a stand-in for the databases and design documents that OTHER programs own (the plot server and the
// press software), created on the CouchDB stand-in at 127.0.0.1:5984. Idempotent: safe to run again.
// Usage: node setup.js [MODES...]   mode 1 = inkzone-prepress, mode 2 = inkzone-prepress-2 (default: 2)
'use strict';
const COUCH = 'http://127.0.0.1:5984/';

// The functions below are stored as plain JavaScript strings, as CouchDB takes them.
const fn = (f) => String(f);

const commands = {
  filters: {
    by_app: fn(function (doc, req) { return doc.app === req.query.app; }),
  },
};

const curves = {
  views: {
    inktargets_rgb: {
      map: fn(function (doc) {
        if (typeof doc.name === 'string' && Array.isArray(doc.rgb) && doc.rgb.length === 3 &&
            doc.rgb.every(function (n) { return typeof n === 'number'; })) {
          emit(doc.name.toUpperCase().replace(/\s/g, ''), doc.rgb);
        }
      }),
    },
  },
};

const spots = {
  views: {
    inktargets_by_name: {
      map: fn(function (doc) {
        if (typeof doc.name === 'string') emit(doc.name.toUpperCase().replace(/\s/g, ''), null);
      }),
    },
  },
};

const jobUpdates = {
  // PUT/POST .../_update/load-or-update-job/<id> with a JSON job document: create it, or replace its fields
  // (keeping _rev and _attachments).
  'load-or-update-job': fn(function (doc, req) {
    var body;
    try { body = JSON.parse(req.body); } catch (e) { body = null; }
    if (!body || typeof body !== 'object' || Array.isArray(body)) {
      return [null, JSON.stringify({ status: 'error', reason: 'the body is not a JSON object' })];
    }
    var id = req.id || body._id;
    if (!id) return [null, JSON.stringify({ status: 'error', reason: 'no document id' })];
    var out = { _id: id };
    for (var k in body) {
      if (k !== '_id' && k !== '_rev' && k !== '_attachments') out[k] = body[k];
    }
    if (doc) {
      out._rev = doc._rev;
      if (doc._attachments) out._attachments = doc._attachments;
    } else if (body._attachments) {
      out._attachments = body._attachments;
    }
    return [out, JSON.stringify({ status: 'ok', id: id })];
  }),
  // POST .../_update/update_pdf4preview/<id>?preview_name=..&preview_path=..
  update_pdf4preview: fn(function (doc, req) {
    if (!doc) return [null, 'not found'];
    var item = { name: req.query.preview_name, path: req.query.preview_path };
    if (!Array.isArray(doc.pdf4preview)) doc.pdf4preview = [];
    for (var i = 0; i < doc.pdf4preview.length; i++) {
      var p = doc.pdf4preview[i];
      if (p && p.name === item.name && p.path === item.path) return [null, JSON.stringify({ status: 'ok' })];
    }
    doc.pdf4preview.push(item);
    return [doc, JSON.stringify({ status: 'ok' })];
  }),
};

const prepress = {
  // mode 1: a job document's _id is the job name
  'inkzone-prepress': {
    updates: jobUpdates,
    views: {
      timestamps: {
        map: fn(function (doc) {
          if (doc.timestamp != null && (doc.front !== undefined || doc.back !== undefined)) emit(doc._id, doc);
        }),
      },
    },
  },
  // mode 2: sheet documents have ids <job>✔️s:<F|B>✔️n:<sheet>
  'inkzone-prepress-2': {
    updates: jobUpdates,
    views: {
      timestamps: {
        map: fn(function (doc) {
          if (doc.timestamp == null) return;
          var parts = doc._id.split('\u2714\ufe0f');
          if (parts.length === 3) emit(parts[0], doc);
        }),
      },
    },
  },
};

async function request(method, path, body) {
  const res = await fetch(COUCH + path, {
    method,
    headers: { 'Content-Type': 'application/json' },
    body: body === undefined ? undefined : JSON.stringify(body),
  });
  return { status: res.status, json: await res.json().catch(() => null) };
}

async function ensureDb(db) {
  const r = await request('PUT', encodeURIComponent(db));
  if (r.status !== 201 && r.status !== 412) throw new Error(`PUT /${db}: ${r.status} ${JSON.stringify(r.json)}`);
}

async function ensureDesign(db, name, content) {
  const path = `${encodeURIComponent(db)}/_design/${name}`;
  const old = await request('GET', path);
  const doc = Object.assign({ _id: `_design/${name}`, language: 'javascript' }, content);
  if (old.status === 200) {
    const same = Object.keys(old.json).length === Object.keys(doc).length + 1 &&
      Object.keys(doc).every((k) => JSON.stringify(old.json[k]) === JSON.stringify(doc[k]));
    if (same) return;
    doc._rev = old.json._rev;
  }
  const r = await request('PUT', path, doc);
  if (r.status !== 201) throw new Error(`PUT /${path}: ${r.status} ${JSON.stringify(r.json)}`);
}

async function main() {
  const modes = process.argv.slice(2);
  if (modes.length === 0) modes.push('2');
  if (modes.some((m) => m !== '1' && m !== '2')) {
    console.error('usage: setup.sh [MODES...]   (MODES: 1 = inkzone-prepress, 2 = inkzone-prepress-2; default 2)');
    process.exit(2);
  }
  const dbs = [
    ['inkzone-commands', 'commands', commands],
    ['inkzone-calibration-curves', 'curves', curves],
    ['inkzone-spots', 'config', spots],
  ];
  if (modes.includes('1')) dbs.push(['inkzone-prepress', 'jobs', prepress['inkzone-prepress']]);
  if (modes.includes('2')) dbs.push(['inkzone-prepress-2', 'jobs', prepress['inkzone-prepress-2']]);
  for (const [db, ddoc, content] of dbs) {
    await ensureDb(db);
    await ensureDesign(db, ddoc, content);
  }
  console.log('CouchDB stand-in ready: ' + dbs.map((d) => d[0]).join(', '));
}

main().catch((err) => {
  console.error('setup failed: ' + err.message);
  process.exit(1);
});
