document.write('<ul>');
#navigation-element
#evaluate property target
document.write('<li><a href="target">');
#evaluate property name
document.write('name</a></li>');
#navigation-element
document.write('</ul>');
