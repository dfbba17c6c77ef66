// Shared by the map pages: draws the GeoJSON handed over by C# as SVG; taps go to MTApp.fireEvent(name, id).
var M = { lines: [], points: {}, marks: [], pos: null, track: false, selectable: true, tiles: {}, local: '' };
var COLOURS = { waypointPopup: '#1f5fbf', featurePopup: '#2e9e3e', promoPopup: '#e08a00', routesOverlay: '#8a2be2' };
function fire(name, id) { if (window.MTApp) MTApp.fireEvent(name, String(id == null ? 0 : id)); }
function feats(g) {
	if (!g) return [];
	if (typeof g == 'string') g = JSON.parse(g);
	if (Array.isArray(g)) return g;
	if (g.type == 'FeatureCollection') return g.features || [];
	if (g.type == 'Feature') return [g];
	return [{ geometry: g, properties: {} }];
}
// Point features of one kind, promotions only while active; the id fired is the one the C# looks the item up by.
function setPoints(ev, g, idOf) {
	M.points[ev] = feats(g).filter(function (f) { return f.geometry && f.geometry.type == 'Point' && (ev != 'promoPopup' || promoActive(f.properties)); })
		.map(function (f) { return { c: f.geometry.coordinates, id: idOf(f) }; });
	draw();
}
// As PromoProperties.IsActive: a start date that can't be read is active, else the end date must be read and start <= now <= end.
function promoActive(p) {
	var start = Date.parse(p && p.start_date), end = Date.parse(p && p.end_date), now = Date.now();
	return isNaN(start) || (!isNaN(end) && start <= now && now <= end);
}
function propId(f) { return f.properties && f.properties.id != null ? f.properties.id : f.id; }
function featId(f) { return f.id != null ? f.id : propId(f); }
function setLines(g) {
	M.lines = [];
	feats(g).forEach(function (f) {
		var t = f.geometry && f.geometry.type, c = f.geometry && f.geometry.coordinates;
		if (t == 'LineString') M.lines.push(c);
		if (t == 'MultiLineString' || t == 'Polygon') M.lines = M.lines.concat(c);
		if (t == 'MultiPolygon') c.forEach(function (p) { M.lines = M.lines.concat(p); });
	});
	draw();
}
function allCoords() {
	var a = [];
	M.lines.forEach(function (l) { a = a.concat(l); });
	for (var k in M.points) M.points[k].forEach(function (p) { a.push(p.c); });
	M.marks.forEach(function (m) { a.push(m.c); });
	if (!a.length && M.pos) a.push(M.pos);
	return a;
}
// Equirectangular projection of the data's bounds into a 1000x1000 view; with tracking on the view centres on the position.
function projector() {
	var a = allCoords(), x0 = 180, x1 = -180, y0 = 90, y1 = -90;
	a.forEach(function (c) { x0 = Math.min(x0, c[0]); x1 = Math.max(x1, c[0]); y0 = Math.min(y0, c[1]); y1 = Math.max(y1, c[1]); });
	if (!a.length) { x0 = x1 = y0 = y1 = 0; }
	var k = Math.cos((y0 + y1) / 2 * Math.PI / 180), s = 900 / Math.max((x1 - x0) * k, y1 - y0, 0.002);
	var cx = (x0 + x1) / 2, cy = (y0 + y1) / 2;
	if (M.track && M.pos) { cx = M.pos[0]; cy = M.pos[1]; }
	return function (c) { return [(500 + (c[0] - cx) * k * s).toFixed(1), (500 - (c[1] - cy) * s).toFixed(1)]; };
}
function draw() {
	var p = projector(), h = '';
	M.lines.forEach(function (l) {
		h += '<polyline fill="none" stroke="#d8210e" stroke-width="6" points="' + l.map(function (c) { return p(c).join(','); }).join(' ') + '"/>';
	});
	M.marks.forEach(function (m) {
		var q = p(m.c);
		h += '<rect x="' + (q[0] - 14) + '" y="' + (q[1] - 14) + '" width="28" height="28" fill="' + m.col + '"/><text x="' + q[0] + '" y="' + (+q[1] + 7) + '" text-anchor="middle" font-size="20" fill="#fff">' + m.t + '</text>';
	});
	for (var ev in M.points) M.points[ev].forEach(function (pt) {
		var q = p(pt.c);
		h += '<circle cx="' + q[0] + '" cy="' + q[1] + '" r="16" fill="' + COLOURS[ev] + '" stroke="#fff" stroke-width="3" data-ev="' + ev + '" data-id="' + pt.id + '"/>';
	});
	if (M.pos) { var q = p(M.pos); h += '<circle cx="' + q[0] + '" cy="' + q[1] + '" r="12" fill="#00bfff" stroke="#000" stroke-width="4"/>'; }
	document.getElementById('map').innerHTML = h;
}
function mapTap(e) {
	var t = e.target, ev = t.getAttribute && t.getAttribute('data-ev');
	if (ev) { if (M.selectable) fire(ev, t.getAttribute('data-id')); }
	else fire('closeOverlay', 0);
}
// A point of the route data's, [lon, lat]; null when it has none.
function lonLat(v) {
	return v && v.length >= 2 && !isNaN(v[0]) && !isNaN(v[1]) ? [v[0], v[1]] : null;
}
function addRouteMarkers(start, end, arrival) {
	M.marks = [];
	[[start, 'S', '#2e7d32'], [end, 'E', '#b71c1c'], [arrival, 'A', '#444']].forEach(function (m) {
		var c = lonLat(m[0]);
		if (c) M.marks.push({ c: c, t: m[1], col: m[2] });
	});
	draw();
}
function setUserPosition(lon, lat, track) {
	M.pos = (lon || lat) ? [lon, lat] : null;
	M.track = track == 'True';
	draw();
}
function mapkey() { document.getElementById('key').className = ''; }
function closeKey() { document.getElementById('key').className = 'hidden'; fire('closemapkey', 0); }
function setLanguageVariables(l) {
	for (var k in l) { var el = document.getElementById('l_' + k); if (el && l[k]) el.textContent = l[k]; }
}
