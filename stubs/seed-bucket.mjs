// Seeds the S3 server stand-in (s3rver): creates the bucket and PUTs every file of a folder under its relative key.
// Usage: node seed-bucket.mjs <serviceUrl> [bucket] [dir]
import { readdir, readFile } from 'node:fs/promises';
import { join, relative, sep } from 'node:path';
import { fileURLToPath } from 'node:url';

const [serviceUrl, bucket = 'dravazaapplive', dir = fileURLToPath(new URL('bucket', import.meta.url))] = process.argv.slice(2);
if (!serviceUrl) {
  console.error('Usage: node seed-bucket.mjs <serviceUrl> [bucket] [dir]');
  process.exit(2);
}
const base = serviceUrl.replace(/\/+$/, '') + '/' + bucket;

async function put(url, body) {
  const response = await fetch(url, { method: 'PUT', body });
  if (!response.ok && response.status !== 409) throw new Error(`PUT ${url}: ${response.status} ${await response.text()}`);
}

await put(base);
const files = (await readdir(dir, { recursive: true, withFileTypes: true })).filter(e => e.isFile());
for (const file of files) {
  const key = relative(dir, join(file.parentPath ?? file.path, file.name)).split(sep);
  await put(base + '/' + key.map(encodeURIComponent).join('/'), await readFile(join(dir, ...key)));
}
console.log(`Seeded ${files.length} objects into ${base}`);
