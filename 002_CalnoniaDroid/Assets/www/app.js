// Shared helpers for the detail and route pages: events to C# go through MTApp.fireEvent(name, id).
function fire(name, id) { if (window.MTApp) MTApp.fireEvent(name, String(id == null ? 0 : id)); }
function $(id) { return document.getElementById(id); }
function setText(id, t) { $(id).textContent = t == null ? '' : t; }
function setHtml(id, h) { $(id).innerHTML = h == null ? '' : h; }
function setImg(id, path, name) {
	var el = $(id);
	if (name) { el.src = path + name; el.className = ''; } else el.className = 'hidden';
}
function applyLabels(l) {
	if (!l) return;
	var els = document.querySelectorAll('[data-label]');
	for (var i = 0; i < els.length; i++) { var k = els[i].getAttribute('data-label'); if (l[k]) els[i].textContent = l[k]; }
}
// Quiz question: its text, answers answer1..n (or answer_1..n) as buttons, correct_answer as number or text.
function showQuestion(q) {
	if (!q) return;
	var text = q.question || q.title || q.name, answers = [], h = '', k;
	for (k in q) if (/^answer_?\d+$/.test(k) && q[k]) answers.push(q[k]);
	h = '<b>' + esc(text) + '</b><br/>';
	for (var i = 0; i < answers.length; i++) h += '<button onclick="answer(' + (i + 1) + ',this)">' + esc(answers[i]) + '</button><br/>';
	h += '<span id="quizResult"></span>';
	window.quiz = { q: q, answers: answers };
	setHtml('question', h);
	$('question').className = 'box';
}
function answer(n, btn) {
	var c = quiz.q.correct_answer != null ? quiz.q.correct_answer : quiz.q.correct;
	var ok = c == null ? null : (c == n || c == quiz.answers[n - 1]);
	setText('quizResult', ok == null ? 'Answer: ' + btn.textContent : ok ? 'Correct!' : 'Not quite, try again.');
}
function esc(s) { var d = document.createElement('div'); d.textContent = s == null ? '' : s; return d.innerHTML; }
// Audio buttons fire play<Kind>Audio / stop<Kind>Audio with the item id when the item has audio.
function showAudio(audio, kind, id) {
	if (!audio) return;
	$('audio').className = '';
	$('play').onclick = function () { fire('play' + kind + 'Audio', id); };
	$('stop').onclick = function () { fire('stop' + kind + 'Audio', id); };
}
